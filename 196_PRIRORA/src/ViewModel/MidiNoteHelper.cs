/*
 * Converts between MIDI note numbers, note names and octaves. Note names map to pitch-class
 * indexes 0–11 in a sharp-spelled table, with five lowercase flat names mapped onto sharps.
 * Octaves follow the scheme in which note 0 is octave -2, and number-building results are limited
 * to 0–127.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib.Ranges;

namespace ViewModel
{
    internal static class MidiNoteHelper
    {
        /// <summary>
        /// The array index is the pitch class: note number mod 12 selects the name.
        /// </summary>
        private static readonly string[] noteNames =
        {
            "C", "C#", "D", "D#",
            "E", "F", "F#", "G",
            "G#", "A", "A#", "B"
        };

        /// <summary>
        /// Keys are lowercase flats mapped to the table's sharp spellings; Cb and Fb have no entry
        /// and are treated as invalid.
        /// </summary>
        private static readonly Dictionary<string, string> enharmonicEquivalents =
            new Dictionary<string, string>
        {
            { "ab", "G#" },
            { "bb", "A#" },
            { "db", "C#" },
            { "eb", "D#" },
            { "gb", "F#" }
        };

        public static bool IsValidNoteName(this string noteName)
        {
            if (noteName == null)
            {
                return false;
            }
            // Lowercasing both sides makes the check case-insensitive, so "bb" and "Bb" both pass.
            var lowerName = noteName.ToLower();
            return
                // Validate regular names
                noteNames.Select(
                    name =>
                    name.ToLower()).Contains(
                    lowerName) ||
                // Validate enharmonic equivalent names
                enharmonicEquivalents.Keys.Contains(lowerName);
        }

        public static string ToNoteName(this byte noteNumber)
        {
            // Note 61 gives 61 % 12 = 1, so "C#".
            return noteNames[noteNumber % 12];
        }

        public static bool TryParseNoteName(this string noteName, out byte noteIndex)
        {
            noteIndex = 0;
            // Names longer than two characters, such as "C#5", are rejected at once.
            if (noteName.Length == 0 || noteName.Length > 2)
            {
                return false;
            }

            string name;
            // Get enharmonic equivalent if necessary
            if (noteName.Length == 2 && noteName[1] == 'b')
            {
                // Only a lowercase second 'b' marks a flat: "Bb" becomes "bb" and maps to "A#". A
                // single "b" skips this and becomes "B".
                if (!enharmonicEquivalents.TryGetValue(
                    noteName.ToLowerInvariant(), out name))
                {
                    return false;
                }
            }
            else
            {
                // "c#" becomes "C#", which matches the table directly.
                name = noteName.ToUpperInvariant();
            }

            var match = noteNames.Select(
                         (n, i) =>
                         new {n, i})
                     .FirstOrDefault(
                         entry =>
                         entry.n == name);
            if (match == null)
            {
                return false;
            }

            // The table position is the pitch class, e.g. "A" gives 9.
            noteIndex = (byte) match.i;
            return true;
        }

        public static int ToOctave(this byte noteNumber)
        {
            // Note 60 gives 60 / 12 = 5, minus 2 = octave 3; note 0 gives -2.
            return (int) Math.Floor(noteNumber/12.0) - 2;
        }

        public static byte ToNoteNumber(this byte noteIndex, int octave)
        {
            // Index 9 with octave 3 gives 9 + 5 × 12 = 69; index 8 with octave 8 gives 128, which
            // is limited to 127.
            return
                (byte) RangeLimitHelper.RangeLimit(noteIndex + ((octave + 2)*12),
                    0, 127);
        }

        public static byte WithOctave(this byte noteNumber, int octave)
        {
            var defaultOctaveForNote = ToOctave(noteNumber);
            if (defaultOctaveForNote == octave)
            {
                return noteNumber;
            }

            // For note 64 (octave 3) and octave 5, the offset is 2, so 64 + 24 = 88, limited to
            // 0–127.
            var octaveOffset = octave - defaultOctaveForNote;
            return
                (byte) RangeLimitHelper.RangeLimit(noteNumber + (octaveOffset*12), 0, 127);
        }
    }
}
