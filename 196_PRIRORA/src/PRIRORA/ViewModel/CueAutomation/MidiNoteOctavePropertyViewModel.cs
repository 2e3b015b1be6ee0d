/*
 * Shows and edits the octave, -2 to 8, of a MIDI note stored in a shared
 * MidiNoteNumberPropertyViewModel. The octave is derived as floor(number / 12) - 2 and refreshed
 * on every ValueChanged of the number. Steps move the number by twelve semitones, and a typed
 * octave keeps the pitch class while moving the note to that octave.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

using ViewModel;

using PRIRORA.DisplayUtils;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiNoteOctavePropertyViewModel : IncDecPropertyViewModel<int>
    {
        /// <summary>
        /// -2 and 8 match ToOctave of 0 and 127: 0 / 12 gives -2, and floor(127 / 12) = 10 gives 8.
        /// </summary>
        public const int MinValue = -2;
        public const int MaxValue = 8;
        private readonly MidiNoteNumberPropertyViewModel midiNoteNumber;
        private static readonly ValidationRule validationRule = new NoteOctaveValidationRule();

        private static bool IsInRange(int value)
        {
            return
                (value >= MinValue) &&
                (value <= MaxValue);
        }

        public MidiNoteOctavePropertyViewModel(MidiNoteNumberPropertyViewModel midiNoteNumber)
            : base(
                CharacterSet.Numeric,
                validationRule)
        {
            this.midiNoteNumber = midiNoteNumber;

            midiNoteNumber.ValueChanged += OnNoteNumberChanged;
            UpdateDisplay();
        }

        public override void Increment()
        {
            // From 120 (octave 8), adding 12 would give 132, past 127, so nothing happens; the sum
            // is done in int, so no byte overflow.
            if ((midiNoteNumber.Value + 12) <= MidiNoteNumberPropertyViewModel.MaxValue)
            {
                midiNoteNumber.Value += 12;
            }
        }

        public override void Decrement()
        {
            // From 5, subtracting 12 gives -7, below 0, so the step is skipped.
            if ((midiNoteNumber.Value - 12) >= MidiNoteNumberPropertyViewModel.MinValue)
            {
                midiNoteNumber.Value -= 12;
            }
        }

        protected override void ProcessSetValueRequest(int value)
        {
            if (IsInRange(value))
            {
                // For note 64 (octave 3) and a typed 5, WithOctave adds 2 × 12 to give 88.
                midiNoteNumber.Value =
                    midiNoteNumber.Value.WithOctave(value);
            }
        }

        private void UpdateDisplay()
        {
            Display(midiNoteNumber.Value.ToOctave());
        }

        private void OnNoteNumberChanged(object sender, EventArgs e)
        {
            UpdateDisplay();
        }

        private class NoteOctaveValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid note octave");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                int parsed;
                if (value == null)
                {
                    return invalidResult;
                }

                // Int32 is used because octaves can be negative, such as "-2".
                if (!Int32.TryParse(value.ToString(), out parsed) ||
                    !IsInRange(parsed))
                {
                    return invalidResult;
                }

                return ValidationResult.ValidResult;
            }
        }
    }
}
