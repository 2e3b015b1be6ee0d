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

        /// <summary>The text cut to at most maxLength characters.</summary>
        public static string Truncate(this string text, int maxLength)
        {
            return text == null || text.Length <= maxLength ? text : text.Substring(0, maxLength);
        }
    }
}
