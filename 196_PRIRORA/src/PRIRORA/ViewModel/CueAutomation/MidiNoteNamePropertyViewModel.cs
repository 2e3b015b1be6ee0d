/*
 * Shows and edits the note name (C, C#, … B) of a MIDI note whose number lives in a shared
 * MidiNoteNumberPropertyViewModel. It keeps no value of its own: steps move the shared number one
 * semitone, a typed name is joined with the octave model's current octave into a new number, and
 * the shown name follows the number's ValueChanged event.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

using ViewModel;

namespace PRIRORA.ViewModel.CueAutomation
{
    public sealed class MidiNoteNamePropertyViewModel : IncDecPropertyViewModel<string>
    {
        private readonly MidiNoteNumberPropertyViewModel midiNoteNumber;
        private readonly MidiNoteOctavePropertyViewModel midiNoteOctave;
        private static readonly ValidationRule validationRule = new
            NoteNameValidationRule();

        public MidiNoteNamePropertyViewModel(
                MidiNoteNumberPropertyViewModel midiNoteNumber,
                MidiNoteOctavePropertyViewModel midiNoteOctave)
            : base(
                DisplayUtils.CharacterSet.None,
                validationRule)
        {
            this.midiNoteNumber = midiNoteNumber;
            this.midiNoteOctave = midiNoteOctave;

            // Subscribing before the first UpdateDisplay makes the name follow every later change
            // to the number, including those made by the octave model.
            this.midiNoteNumber.ValueChanged += OnNoteNumberChanged;
            UpdateDisplay();
        }

        public override void Increment()
        {
            if (midiNoteNumber.Value < MidiNoteNumberPropertyViewModel.MaxValue)
            {
                // Stepping from note 59 (B) to 60 shows C, since the name comes from the number
                // mod 12.
                midiNoteNumber.Value++;
            }
        }

        public override void Decrement()
        {
            if (midiNoteNumber.Value > MidiNoteNumberPropertyViewModel.MinValue)
            {
                midiNoteNumber.Value--;
            }
        }

        protected override void ProcessSetValueRequest(string value)
        {
            byte noteIndex;
            if (MidiNoteHelper.TryParseNoteName(value, out noteIndex))
            {
                // Typing "A" with octave 3 gives index 9 and number 9 + (3 + 2) × 12 = 69; the
                // name then refreshes through OnNoteNumberChanged.
                midiNoteNumber.Value =
                    MidiNoteHelper.ToNoteNumber(
                        noteIndex,
                        midiNoteOctave.Value);
            }
        }

        private void UpdateDisplay()
        {
            Display(MidiNoteHelper.ToNoteName(midiNoteNumber.Value));
        }

        private void OnNoteNumberChanged(object sender, EventArgs e)
        {
            UpdateDisplay();
        }

        private class NoteNameValidationRule : ValidationRule
        {
            private static readonly ValidationResult invalidResult =
                new
                    ValidationResult(false, "Not a valid note name");

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                if (value == null)
                {
                    return invalidResult;
                }

                // Case does not matter here, and flats are accepted as well as sharps.
                if (!MidiNoteHelper.IsValidNoteName(value.ToString()))
                {
                    return invalidResult;
                }

                return ValidationResult.ValidResult;
            }
        }
    }
}
