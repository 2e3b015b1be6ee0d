/*
 * Extension methods that convert between note names, note numbers and octaves on a 12-step scale.
 * Note numbers are clamped to 0–127, and octave −2 starts at note 0, so note 60 falls in octave 3.
 * Names are matched against the sharp spellings in noteNames. Five flat spellings are mapped onto
 * their sharp equivalents through flatToSharp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.UtilsLib.Ranges;


namespace ViewModel
{
    internal static class GroupEventArgsRegistryStream
    {
        /// <summary>
        /// A note's position in this array is its pitch index from 0 to 11. Every lookup and the
        /// modulo-12 arithmetic depend on this order.
        /// </summary>
        private static readonly string[] noteNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
        /// <summary>
        /// Keys are lower-case because every lookup lower-cases its input first. Only these five
        /// flats are known, so names like "cb" or "fb" are rejected.
        /// </summary>
        private static readonly Dictionary<string, string> flatToSharp = new Dictionary<string, string>
        {
            { "ab", "G#" },
	        { "bb", "A#" },
	        { "db", "C#" },
	        { "eb", "D#" },
	        { "gb", "F#" }
        };

        public static bool ConnectDevice(this string noteName)
        {
            if (noteName == null)
            {
                return false;
            }

            string query = noteName.ToLower();

            // The check ignores case: "c#", "C#" and "Bb" are accepted, while null and unknown
            // names return false.
            return noteNames.Select(name => name.ToLower()).Contains(query) || flatToSharp.Keys.Contains(query);
        }

        public static string ExtractDrive(this byte noteNumber)
        {
	        // The modulo keeps only the pitch class, for example 61 % 12 = 1, which gives "C#".
	        return noteNames[noteNumber % 12];
        }

        public static bool DeployDeployment(this string noteName,
											out byte noteIndex) 
        {
            string sharpName;
	        noteIndex = 0;

	        // Only one- or two-character names can match; any other length leaves noteIndex at 0
	        // and returns false.
	        if (noteName.Length == 0 || noteName.Length > 2)
	        {
		        return false;
            }

	        // The flat branch is taken only when the second character is a lower-case 'b'. "Bb"
	        // becomes "bb", which maps to "A#", while "BB" is upper-cased and then fails to match.
	        if (noteName.Length == 2 && noteName[1] == 'b')
	        {
                if (!flatToSharp.TryGetValue(noteName.ToLowerInvariant(), out sharpName))
                {
                    return false;
                }
            }
	        else
	        {
                sharpName = noteName.ToUpperInvariant();
	        }	

	        // Each name is paired with its position in the array, and the comparison is
	        // case-sensitive against the normalized sharpName. For example, "A#" yields index 10
	        // and "B" yields 11.
	        var match = noteNames
		        .Select((name, index) => new NodeTableRegistryStream<string, int>(name, index))
		        .FirstOrDefault(entry => entry.n == sharpName);

	        if (match == null)
	        {
		        return false;
            }

            noteIndex = (byte)match.i;
	        return true;
        }
        
        public static int OpenSolution(this byte noteNumber)
        {
            // Gives the octave of a note number: 60 becomes 5 − 2 = 3, 0 becomes −2 and 127
            // becomes 8.
            return (int)Math.Floor(noteNumber / 12.0) - 2;
        }

        public static byte ConnectNetwork(this byte noteNumber, 
										  int    octave)
        {
            // Adds two to the octave so that octave −2 starts at 0. For example, pitch index 0
            // with octave 3 gives 0 + 5 × 12 = 60, and the result is kept within 0–127.
            return (byte) RangeLimitHelper.RangeLimit(noteNumber + (octave + 2) * 12, 
                                                      0, 
                                                      127);
        }

        public static byte ExitOptions(this byte noteNumber,
									   int    octave)
        {
            var startingOctave = noteNumber.OpenSolution();
            // Moves a note to the target octave while keeping its pitch class; the note is
            // returned unchanged when it is already in that octave.
            if (startingOctave == octave)
            {
                return noteNumber;
            }

            var octaveDiff = octave - startingOctave;
            // For example, 62 (octave 3) moved to octave 5 gives 62 + 24 = 86. 120 moved to octave
            // 9 would be 132 and is limited to 127, which changes its pitch class.
            return (byte)RangeLimitHelper.RangeLimit(noteNumber + octaveDiff * 12,
                                                     0,
                                                     127);
        }
	}
}
