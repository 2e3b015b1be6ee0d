/*
 * Holds a MIDI note number 0–127, starting at 0, which the note-name and octave view models read
 * and change. Steps of one stop at the bounds, ProcessSetValueRequest shows only in-range values,
 * and the nested rule checks typed text against the same range.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiNoteNumberPropertyViewModel : IncDecPropertyViewModel<byte>
    {
        /// <summary>
        /// These bounds are public because the note-name and octave models use them to limit their
        /// own steps.
        /// </summary>
        public const byte MaxValue = 127;
        public const byte MinValue = 0;
        private static readonly ValidationRule validationRule = new NoteNumberValidationRule();

        private static bool IsInRange(byte value)
        {
            return
                (value >= MinValue) &&
                (value <= MaxValue);
        }

        public MidiNoteNumberPropertyViewModel()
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
            if (Value > MinValue)
            {
                Value--;
            }
        }

        protected override void ProcessSetValueRequest(byte value)
        {
            // Values above 127 are dropped, so the shared number stays a valid MIDI note.
            if (IsInRange(value))
            {
                Display(value);
            }
        }

        /// <summary>
        /// Validation rule for this midi property
        /// </summary>
        private class NoteNumberValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid note number");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                byte parsed;
                // Null, non-numeric text, numbers above 255 and 128–255 all return the shared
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
