/*
 * Holds a MIDI channel number limited to 1–16 for a numeric step field, starting at 1. Increment
 * and Decrement move by one and stop at the bounds, set requests outside the range are dropped,
 * and the nested rule rejects typed text that is null, not a byte or out of range.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiChannelPropertyViewModel : IncDecPropertyViewModel<byte>
    {
        public const byte MaxValue = 16;
        public const byte MinValue = 1;
        private static readonly ValidationRule validationRule = new ChannelValidationRule();

        private static bool IsInRange(byte value)
        {
            return
                (value >= MinValue) &&
                (value <= MaxValue);
        }

        public MidiChannelPropertyViewModel()
            : base(
                DisplayUtils.CharacterSet.Numeric,
                validationRule)
        {
            StoreDefaultValue(MinValue);
        }

        public override void Increment()
        {
            // At 16 the value stays put instead of going to 17; Decrement stops at 1 the same way.
            if (Value < MaxValue)
            {
                Value++;
            }
        }

        public override void Decrement()
        {
            if (Value > MinValue)
            {
                Value--;
            }
        }

        protected override void ProcessSetValueRequest(byte value)
        {
            // Requests such as 0 or 17 are ignored without feedback, so the shown channel does not
            // change.
            if (!IsInRange(value))
            {
                return;
            }
            Display(value);
        }

        private class ChannelValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid channel");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                byte parsed;
                // "300" fails the byte parse and "0" fails the range check; both return the same
                // invalid result.
                if (value == null ||
                    !Byte.TryParse(value.ToString(), out parsed) ||
                    !IsInRange(parsed))
                {
                    return invalidResult;
                }

                return ValidationResult.ValidResult;
            }
        }
    }
}
