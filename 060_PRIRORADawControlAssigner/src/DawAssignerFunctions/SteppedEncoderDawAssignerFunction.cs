using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Encoder function that behaves like a 'normal' encoder, i.e. every 4 stepped counts of the
    /// hardware encoder are official a registered count.
    /// </summary>
    /// <remarks>This function has no internal mapping and ability to repeat,
    /// it is purely input to output</remarks>
    public class SteppedEncoderDawAssignerFunction : EncoderDawAssignerFunctionBase
    {
        #region Fields
        /// <summary>
        /// 4 Stepped counts per 'normal' encoder rotation.
        /// </summary>
        private readonly int m_DeltaScaleFactor;
        #endregion
        #region Constructor

        public SteppedEncoderDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null,
            int deltaScaleFactor = 1)
            : base(functionId, legends, dawControlMessage, outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            // Every hardware detent sends four times the configured factor, so the default of 1
            // sends 4 per count.
            m_DeltaScaleFactor = deltaScaleFactor * 4;
        }
        #endregion // ctor

        #region Input
        protected override void Input(ValueEventArgs e)
        {
            if (e is ScrollValueEventArgs s)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, "{0} received scroll encoder input {1}", Id, s.ScrollValue);
                // For example, with the default factor of 1, a scroll of -2 sends -8.
                int delta = m_DeltaScaleFactor * s.ScrollValue;
                // A zero scroll sends nothing, so the DAW never receives an empty step.
                if (0 != delta)
                {
                    SendToDaw(new IntDawControlValue(delta));
                }
            }
            else if (e is RealValueEventArgs)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "SteppedEncoderDawAssignerFunction.Input received {0} but needs ScrollValueEventArgs",
                    e.GetType());
            }
        }
        #endregion // Input

        #region CollatePrepareData

        protected override void CollatePrepareData()
        {
            // Other prepare data types are replaced, so encoders always prepare as scroll
            // controls.
            if (!(PrepareData is ScrollPrepareEventArgs))
            {
                PrepareData = new ScrollPrepareEventArgs();
            }

            base.CollatePrepareData();
        }
        #endregion // CollatePrepareData

    }
}
