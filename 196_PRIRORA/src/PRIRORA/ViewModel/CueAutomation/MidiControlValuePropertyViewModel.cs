/*
 * Holds a MIDI control value limited to 0–127 for a numeric step field, starting at 0. Steps of
 * one stop at either bound, ProcessSetValueRequest shows only in-range values, and the nested rule
 * applies the same range to typed text.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiControlValuePropertyViewModel : IncDecPropertyViewModel<byte>
    {
        private const byte MaxValue = 127;
        private const byte MinValue = 0;
        private static readonly ValidationRule validationRule = new
            ControlValueValidationRule();

        private static bool IsInRange(byte value)
        {
            return
                (value >= MinValue) &&
                (value <= MaxValue);
        }

        public MidiControlValuePropertyViewModel()
            : base(
                DisplayUtils.CharacterSet.Numeric,
                validationRule)
        {
            StoreDefaultValue(MinValue);
        }

        public override void Increment()
        {
            if (Value < MaxValue)
            {
                // The check against 127 keeps Increment from ever passing the top of the range.
                Value++;
            }
        }

        public override void Decrement()
        {
            // At 0 the decrement is skipped, so the byte never wraps to 255.
            if (Value > MinValue)
            {
                Value--;
            }
        }

        protected override void ProcessSetValueRequest(byte value)
        {
            // A request of 128 or more fails here and is ignored.
            if (IsInRange(value))
            {
                Display(value);
            }
        }

        /// <summary>
        /// Validation rule for this midi property
        /// </summary>
        private class ControlValueValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid control value");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                byte parsed;
                // Null, non-numeric text, numbers above 255 and 128–255 all fall into the shared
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
