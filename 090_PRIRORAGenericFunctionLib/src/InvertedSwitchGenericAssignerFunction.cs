/*
 * Behaves as a switch assigner whose LED states are swapped, while the switch values themselves
 * pass through without being flipped. AssignerAction and GetLinkedInputValue both replace any
 * SWITCH_ON or SWITCH_OFF value with the shared SwitchValueEventArgs.On or Off instance. This
 * happens before or after deferring to SwitchGenericAssignerFunction, so the base logic sees these
 * canonical objects.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    public class InvertedSwitchGenericAssignerFunction :  SwitchGenericAssignerFunction
    {
        public InvertedSwitchGenericAssignerFunction(FunctionId functionId, string[] legends, GenericFunction genFunc)
    : base(functionId, legends, genFunc)
        {
            SetLedStates(s_defaultOffLedValue, s_defaultOnLedValue, null);               // The LED is "on" if the raw value is "Off"
        }

        public InvertedSwitchGenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, string[] legends, GenericFunction genFunc)
            : this(new FunctionId(name, regularity, regular, index), legends, genFunc) { }

        public override ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction)
        {
            // Non-switch values, and switch values other than on or off, reach the base unchanged.
            // For example, a SWITCH_OFF input reaches the base as SwitchValueEventArgs.Off, not
            // On.
            ValueEventArgs usingValue = linkedRawInputVal;
            SwitchValueEventArgs switchValue = linkedRawInputVal as SwitchValueEventArgs;
            if (switchValue != null)
            {
                if (switchValue.SwitchValue == SwitchEventType.SWITCH_OFF)
                    usingValue = SwitchValueEventArgs.Off;
                else if (switchValue.SwitchValue == SwitchEventType.SWITCH_ON)
                    usingValue = SwitchValueEventArgs.On;
            }

            // ignoreAction is set only by this base call.
            return base.AssignerAction(currentDisplayValue, currentUngroupedValue, usingValue, out ignoreAction);
        }

        protected override ValueEventArgs GetLinkedInputValue(
            ValueEventArgs inputFunctionPreviousDisplayValue,
            ValueEventArgs inputFunctionNewDisplayValue,
            ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
                SwitchValueEventArgs switchValue = rawInputValue as SwitchValueEventArgs;
                // An input that already is the On or Off instance returns at once and skips the
                // base's own input handling.
                if (switchValue != null)
            {
                if (switchValue == SwitchValueEventArgs.On || switchValue == SwitchValueEventArgs.Off)
                    return switchValue == SwitchValueEventArgs.On ? SwitchValueEventArgs.On : SwitchValueEventArgs.Off;
            }

            ValueEventArgs inputValueInterceptedByBase = base.GetLinkedInputValue(
                inputFunctionPreviousDisplayValue,
                inputFunctionNewDisplayValue,
                inputFunctionNewUngroupedValue,
                rawInputValue);
            // The base result is normalized the same way, so a fresh switch object carrying
            // SWITCH_ON comes back as SwitchValueEventArgs.On.
            ValueEventArgs usingValue = inputValueInterceptedByBase;
            SwitchValueEventArgs baseSwitchValue = inputValueInterceptedByBase as SwitchValueEventArgs;
            if (baseSwitchValue != null)
            {
                if (baseSwitchValue.SwitchValue == SwitchEventType.SWITCH_ON)
                    usingValue = SwitchValueEventArgs.On;
                else if (baseSwitchValue.SwitchValue == SwitchEventType.SWITCH_OFF)
                    usingValue = SwitchValueEventArgs.Off;
            }

            return usingValue;
        }
    }
}
