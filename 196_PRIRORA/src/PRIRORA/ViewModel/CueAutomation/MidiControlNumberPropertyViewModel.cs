/*
 * Holds a MIDI control number limited to 0–119 for a numeric step field, starting at 0. Increment
 * and Decrement step by one and stop at the bounds, ProcessSetValueRequest shows only in-range
 * values, and the nested rule checks typed text against the same range.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiControlNumberPropertyViewModel : IncDecPropertyViewModel<byte>
    {
        /// <summary>
        /// The top is 119 rather than 127, so Increment stops at 119 and 120–127 are refused by
        /// both IsInRange and the validation rule.
        /// </summary>
        private const byte MaxValue = 119;
        private const byte MinValue = 0;
        private static readonly ValidationRule validationRule = new
            ControlNumberValidationRule();

        private static bool IsInRange(byte value)
        {
            return
                (value >= MinValue) &&
                (value <= MaxValue);
        }

        public MidiControlNumberPropertyViewModel()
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
                Value++;
            }
        }

        public override void Decrement()
        {
            // At 0 the step is skipped, so the byte never wraps round to 255.
            if (Value > MinValue)
            {
                Value--;
            }
        }

        protected override void ProcessSetValueRequest(byte value)
        {
            // A request of 120 fails here and is dropped, leaving the previous value shown.
            if (IsInRange(value))
            {
                Display(value);
            }
        }

        /// <summary>
        /// Validation rule for this midi property
        /// </summary>
        private class ControlNumberValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid control number");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                byte parsed;
                // Null, non-numeric text, numbers above 255 that cannot parse as a byte, and
                // 120–255 all return the shared invalid result.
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
