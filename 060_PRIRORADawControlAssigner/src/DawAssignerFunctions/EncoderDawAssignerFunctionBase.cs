/*
 * Shows integer values from the DAW directly on an LED ring, with no scaling. The base constructor
 * fixes the display type to LedRing and passes true for the two flags that sibling functions use
 * as their send and receive switches. The default display value is the shared Off value. Any other
 * DAW value type is logged as an error, and nothing is sent to the displays.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// Encoder function that uses a range of LEDs as a value display
    /// </summary>
    /// <remarks>
    /// The DAW value is sent directly to the LEDs.
    /// </remarks>
    public class EncoderDawAssignerFunctionBase : DawAssignerFunction
    {
        #region GetDefaultValue
        /// <summary>
        /// One shared instance, returned each time a default is requested, so every encoder
        /// function hands out the same object.
        /// </summary>
        private static readonly DawLedRingValueEventArgs s_defaultValue = DawLedRingValueEventArgs.Off;
        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultValue;
        }
        #endregion
        #region Constructor

        /// <summary>
        /// Protected, so it is reached only through a derived encoder class such as the stepped
        /// encoder.
        /// </summary>
        protected EncoderDawAssignerFunctionBase(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId,
                    legends,
                    DisplayAs.LedRing,
                    dawControlMessage,
                    true,
                    true,
                    outgoingMessagePortBehaviour,
                    incomingMessagePortBehaviour)
        {
        }
        #endregion // Constructor

        #region ProcessDawInput
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            // Only IntDawControlValue is displayed, and its value is passed through unchanged: a
            // DAW value of 5 becomes ring value 5.
            if (valueToProcess is IntDawControlValue v)
            {
                this.SendToDisplays(new DawLedRingValueEventArgs(v.Value));
                s_trace.TraceEvent(TraceEventType.Verbose, 0,
                    "EncoderDawAssignerFunction \"{0}\" received DAW input {1} for message {2}",
                    Id, valueToProcess, dawControlMessage);
                // Returning here keeps a handled value from also reaching the error trace below.
                return;
            }
            s_trace.TraceEvent(TraceEventType.Error, 0,
                "EncoderDawAssignerFunction.ProcessDawInput \"{0}\" received input of unsupported type {1}.",
                Id, valueToProcess.GetType());
        }
        #endregion // ProcessDawInput
    }
}
