namespace PRIRORA.ConfigImportExport
{
    using System;
    using System.Collections.Generic;
    using NetworkTypes;

    /// <summary>
    /// Maps a format's component count to per-input speaker suffixes.
    /// </summary>
    public static class FormatIdSuffixConverterEx
    {
        /// <summary>
        /// The suffix used when a format has no specific input suffixes.
        /// </summary>
        private static readonly string[] _noSuffix = {String.Empty};

        /// <summary>
        /// Gets the strings to use for input suffixes.
        /// </summary>
        private static readonly Dictionary<int, string[]> _suffixStrs = new Dictionary<int, string[]>
        {
            {2, new string[] {"L", "R"}},
            {3, new string[] {"L", "C", "R"}},
            {4, new string[] {"L", "R", "Ls", "Rs"}},
            {6, new string[] {"L", "R", "C", "LF", "Ls", "Rs"}},
        };

        /// <summary>
        /// Gets the suffixes to use for inputs of this format.
        /// This is typically used where we will not switch the input, e.g. input meters.
        /// </summary>
        public static IEnumerable<string> GetSuffixStrings(this FormatId id)
        {
            // Keyed by component count only, so any two formats of the same width share suffixes;
            // widths 1, 8, 10 and 12 yield the single empty suffix.
            return _suffixStrs.ContainsKey(id.NumComponents) ? _suffixStrs[id.NumComponents] : _noSuffix;
        }
    }
}
