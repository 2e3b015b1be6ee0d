using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Platform.SettingsViewer
{
    public class BoolSettingViewer : FunctionViewerControl
    {
        public BoolSettingViewer(NetworkFunctionId assignerFunctionId, ValueEventArgs defaultValue = null)
            : base(assignerFunctionId, defaultValue)
        {
        }

        /// <summary>
        /// Never throws for a missing or mismatched value. It logs an error and returns false.
        /// </summary>
        public bool GetBoolValue()
        {
            bool retVal = false;

            lock (m_dataLock)
            {
                ValueEventArgs value = Value;
                if (value == null)
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "BoolSetting has no value for function {0}",
                        m_functionId);
                }
                else if (!(value is BoolValueEventArgs || value is LedValueEventArgs))
                {
                    s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "BoolSetting value is not BoolValue for function {0} (it's {1})",
                        m_functionId, value.GetType());
                }
                else
                {
                    // An LED value counts as true for every status except LedOff.
                    retVal = value is BoolValueEventArgs
                        ? (value as BoolValueEventArgs).BoolValue
                        : (value as LedValueEventArgs).LedStatus != LedStatus.LedOff;
                }
            }

            return retVal;
        }
    }

}
