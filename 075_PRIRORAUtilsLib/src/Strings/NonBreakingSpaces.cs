namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>Text that a view must not wrap.</summary>
    public static class NonBreakingSpaces
    {
        /// <summary>The text with each space replaced by a non-breaking space (U+00A0).</summary>
        public static string ReplaceSpacesWithNonBreakingSpaces(this string text)
        {
            return text?.Replace(" ", "\u00A0");
        }
    }
}
