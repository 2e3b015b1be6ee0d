using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;


namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Class that listens for values from a fader and also sends touch switch.
    /// </summary>
    public class FaderDawAssignerFunction : DawAssignerFunction
    {
        #region Fields
        /// <summary>
        /// This is the value shown on reset: 0.0, in the same units as RealValue (dB per the
        /// trace).
        /// </summary>
        private static readonly RealValueEventArgs s_defaultValue = new RealValueEventArgs(0.0);
        #endregion // Fields

        #region Constructors
        public FaderDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            bool sendsToDaw = true, bool receivesFromDaw = true)
            : base(functionId, legends, DisplayAs.SingleMotorised, dawControlMessage, sendsToDaw, receivesFromDaw)
        {
            // The touch message is registered as send-only, so the DAW learns when a fader is
            // gripped, but no touch state comes back.
            AddAdditionalMessageHandler(DawControlMessage.MixCtlTouch, true, false);
        }

        #endregion // Constructors

        #region Set Up

        #region GetDefaultValue

        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultValue;
        }
        #endregion // GetDefaultValue
        #endregion Set Up

        #region Input from Connected Assigner Function
        /// <summary>
        /// Process value received from connected assigner function
        /// <param name="value">The value</param>
        /// </summary>
        protected override void Input(ValueEventArgs value)
        {
            switch (value)
            {
                case RealValueEventArgs realValueEventArgs:
                    // The level is forwarded as it arrives; no conversion to the x100 travel units
                    // happens here.
                    s_trace.TraceEvent(TraceEventType.Verbose, "Received {0} dB, sending to DAW handler",
                        realValueEventArgs.RealValue);
                    SendToDaw(new DoubleDawControlValue(realValueEventArgs.RealValue));
                    break;
                case TouchValueEventArgs touchValueEventArgs:
                    // Any touch state other than Touched is sent as untouched, so the DAW is never
                    // left thinking a fader is still held.
                    switch (touchValueEventArgs.TouchValue)
                    {
                        case TouchEventType.Touched:
                            SendToDaw(DawControlMessage.MixCtlTouch, BoolDawControlValue.True, out _);
                            break;
                        case TouchEventType.Untouched:
                            SendToDaw(DawControlMessage.MixCtlTouch, BoolDawControlValue.False, out _);
                            break;
                        default:
                            SendToDaw(DawControlMessage.MixCtlTouch, BoolDawControlValue.False, out _);
                            break;
                    }
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "FaderDawAssignerFunction.Input received {0} but needs RealValueEventArgs", value.GetType());
                    break;
            }
        }
        #endregion // Input

        #region ProcessDawInput
        /// <summary>
        /// Process input from the DAW to this function with a given DAW control message ID. This
        /// should be overridden by any function that can receive data from the DAW. It should
        /// forward the data to the LCD aliases to display the values.
        /// </summary>
        /// <param name="dawControlMessage">The DAW control message ID that this value is sent on</param>
        /// <param name="valueToProcess">The value to process</param>
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            // The DAW must send doubles for the fader position; other types are traced and the
            // motor is not moved.
            if (valueToProcess is DoubleDawControlValue v)
            {
                SendToDisplays(new RealValueEventArgs(v.Value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "FaderDawAssignerFunction {0} received DAW input {1} for message {2}",
                    Id, valueToProcess, dawControlMessage);
                return;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0,
                "FaderDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.",
                valueToProcess.GetType());
        }
        #endregion // ProcessDawInput

        #region CollatePrepareData

        protected override void CollatePrepareData()
        {
            // An existing prepare object is reused if it is already the delayed real type;
            // otherwise it is replaced.
            DelayedValueRealPrepareEventArgs delayedValueRealPrepareEventArgs =
                PrepareData as DelayedValueRealPrepareEventArgs;
            if (null == delayedValueRealPrepareEventArgs)
            {
                delayedValueRealPrepareEventArgs = new DelayedValueRealPrepareEventArgs();
                PrepareData = delayedValueRealPrepareEventArgs;
            }

            // This is the expected delay in ms before the DAW echoes a moved value back to the
            // fader.
            delayedValueRealPrepareEventArgs.LikelyValueDelayMs = 120;
            // For Motor faders, the travel is always -100..+10, although the values are passed * 100,
            // so they are -10000..+1000
            delayedValueRealPrepareEventArgs.TravelMin = -100 * 100;
            // For example, a fader at +10 dB is sent as 1000, and at -100 dB as -10000.
            delayedValueRealPrepareEventArgs.TravelMax = 10 * 100;

            // This is set again here as well as in the constructor, so the prepare data always
            // reports a motorised fader.
            delayedValueRealPrepareEventArgs.DisplayAs = DisplayAs.SingleMotorised;
            base.CollatePrepareData();
        }
        #endregion // CollatePrepareData

    }
}
