/*
 * Shortens a string to at most maxLength characters. It tries stronger steps one after another and
 * returns as soon as one fits. If none does, it truncates.
 */
using PRIRORA.UtilsLib;
using System.Linq;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
    public static class ValueStringExtensions
    {
        public static string Abbreviate(this string input, int maxLength)
        {
            var candidate = input;

            if (candidate.Length <= maxLength)
                return candidate;

            candidate = candidate.Compact(CompactMode.RemoveWhiteSpace, maxLength);
            if (candidate.Length <= maxLength)
                return candidate;

            // Keeps only letters and digits, so "Hi-ZIn" becomes "HiZIn".
            candidate = new string(candidate.ToCharArray().Where(char.IsLetterOrDigit).ToArray());
            if (candidate.Length <= maxLength)
                return candidate;

            candidate = candidate.Compact(CompactMode.RemoveAccents, maxLength);
            if (candidate.Length <= maxLength)
                return candidate;

            candidate = candidate.Compact(CompactMode.RemoveDiacritics, maxLength);
            if (candidate.Length <= maxLength)
                return candidate;

            candidate = candidate.Compact(CompactMode.RemoveLowers, maxLength);
            if (candidate.Length <= maxLength) 
                return candidate;

            // This is the last resort and keeps the first maxLength characters. A null input
            // throws at the first length check.
            return candidate.Substring(0, maxLength);
        }
    }
    
}
