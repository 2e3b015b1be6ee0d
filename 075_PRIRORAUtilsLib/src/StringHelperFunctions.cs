namespace PRIRORA.UtilsLib
{
    public static class StringHelperFunctions
    {
        /// <summary>
        ///     Shortens text to at most maxChars: drops the spaces first, then cuts the end. Text that already fits
        ///     comes back unchanged; null gives "".
        /// </summary>
        public static string Compact(string text, int maxChars)
        {
            if (text == null || maxChars <= 0) return string.Empty;
            if (text.Length <= maxChars) return text;
            var s = text.Replace(" ", "");
            return s.Length <= maxChars ? s : s.Substring(0, maxChars);
        }

        /// <summary>
        ///     Drops the characters that mode names, last first, until the text fits maxChars or none is left
        ///     to drop; the text may still be longer than maxChars afterwards. Null gives "".
        /// </summary>
        public static string Compact(this string text, CompactMode mode, int maxChars)
        {
            if (text == null) return string.Empty;
            var sb = new System.Text.StringBuilder(text);
            for (int i = sb.Length - 1; i >= 0 && sb.Length > maxChars; i--)
            {
                if (Drops(sb[i], mode)) sb.Remove(i, 1);
            }
            return sb.ToString();
        }

        private static bool Drops(char c, CompactMode mode)
        {
            switch (mode)
            {
                case CompactMode.RemoveWhiteSpace:
                    return char.IsWhiteSpace(c);
                case CompactMode.RemoveAccents:
                    // A letter that carries an accent, such as 'é', whose decomposed form adds a mark.
                    return char.IsLetter(c) && c.ToString().Normalize(System.Text.NormalizationForm.FormD).Length > 1;
                case CompactMode.RemoveDiacritics:
                    // A mark that stands on its own: combining accents and spacing accents such as '^' or '¨'.
                    var category = char.GetUnicodeCategory(c);
                    return category == System.Globalization.UnicodeCategory.NonSpacingMark
                        || category == System.Globalization.UnicodeCategory.SpacingCombiningMark
                        || category == System.Globalization.UnicodeCategory.ModifierSymbol;
                case CompactMode.RemoveLowers:
                    return char.IsLower(c);
                default:
                    return false;
            }
        }

        /// <summary>The text cut to at most maxLength characters.</summary>
        public static string Truncate(this string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }

    /// <summary>Which characters Compact drops.</summary>
    public enum CompactMode
    {
        RemoveWhiteSpace,
        RemoveAccents,
        RemoveDiacritics,
        RemoveLowers,
    }
}
