using System.Diagnostics;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl.Assigner.DawAssignerFunctions
{
    /// <summary>
    /// A switch with an LED: presses and releases go to the DAW as switch actions, and the DAW's
    /// LED tally lights the LED.
    /// </summary>
    public class SwitchLedDawAssignerFunction : DawAssignerFunction
    {
        private static readonly LedValueEventArgs s_defaultValue = LedValueEventArgs.Off;

        /// <summary>
        /// true: the LED is lit while the switch is held; false: only the DAW lights it; null: lit
        /// while held when the DAW sends no tally for the press.
        /// </summary>
        private readonly bool? m_LightWhilstPressed;

        public SwitchLedDawAssignerFunction(FunctionId functionId, string[] legends,
            DawControlMessage dawControlMessage,
            bool sendsToDaw = true, bool receivesFromDaw = true, bool? lightWhilstPressed = null,
            DawControl.OutgoingMessagePortBehaviour? outgoingMessagePortBehaviour = null,
            DawControl.IncomingMessagePortBehaviour? incomingMessagePortBehaviour = null)
            : base(functionId, legends, DisplayAs.PushSwitch, dawControlMessage, sendsToDaw, receivesFromDaw,
                outgoingMessagePortBehaviour, incomingMessagePortBehaviour)
        {
            m_LightWhilstPressed = lightWhilstPressed;
        }

        protected override ValueEventArgs GetDefaultValue()
        {
            return s_defaultValue;
        }

        /// <summary>
        /// Sends a press or release to the DAW; other switch events are not sent.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            if (e is SwitchValueEventArgs switchValue)
            {
                bool? tallyExpected;
                switch (switchValue.SwitchValue)
                {
                    case SwitchEventType.Press:
                        SendToDaw(SwitchDawControlValue.Press, out tallyExpected);
                        if (m_LightWhilstPressed ?? tallyExpected == false)
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        break;
                    case SwitchEventType.Release:
                        SendToDaw(SwitchDawControlValue.Release, out tallyExpected);
                        if (m_LightWhilstPressed ?? tallyExpected == false)
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                        break;
                    default:
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ignores switch event {1}", Id, switchValue.SwitchValue);
                        break;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "SwitchLedDawAssignerFunction.Input received {0} but needs SwitchValueEventArgs", e.GetType());
            }
        }

        /// <summary>
        /// Shows the DAW's LED tally.
        /// </summary>
        protected override void ProcessDawInput(DawControlMessage dawControlMessage, DawControlValue valueToProcess)
        {
            switch (valueToProcess)
            {
                case LedDawControlValue led:
                    SendToDisplays(LedValueEventArgs.Create(led.Value));
                    break;
                case BoolDawControlValue on:
                    SendToDisplays(on.Value ? LedValueEventArgs.On : LedValueEventArgs.Off);
                    break;
                default:
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "SwitchLedDawAssignerFunction.ProcessDawInput received input of unsupported type {0}.",
                        valueToProcess.GetType());
                    break;
            }
        }
    }
}
