using System;
using System.Linq;
using System.Text;

namespace PRIRORA.UtilsLib.Strings
{
    /// <summary>How <see cref="StringCompactLibrary.AbbreviateWords"/> shortens the words of a text.</summary>
    public enum AbbreviationInvariantCaseEquivalent
    {
        /// <summary>Each word is cut to its first letter: "Main Output" gives "MO".</summary>
        FirstLetterOfEachWord,
    }

    /// <summary>
    ///     The steps that shorten a display text until it fits its width: the words abbreviated, then the vowels
    ///     removed.
    /// </summary>
    public static class StringCompactLibrary
    {
        /// <summary>
        ///     True, with the abbreviation in <paramref name="result"/>, when the text has two or more words; else
        ///     false, with the text unchanged, so that abbreviating an abbreviation stops.
        /// </summary>
        public static bool AbbreviateWords(string text, out string result,
            AbbreviationInvariantCaseEquivalent mode = AbbreviationInvariantCaseEquivalent.FirstLetterOfEachWord)
        {
            result = text;
            var words = (text ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2)
                return false;

            result = string.Concat(words.Select(word => word[0]));
            return true;
        }

        /// <summary>
        ///     The text without the vowels that do not begin a word: "Main Output" gives "Mn Otpt". With
        ///     <paramref name="trimEnds"/> the white space at both ends goes too. A text with no such vowel loses its
        ///     last character instead, so each call shortens a text that is not empty.
        /// </summary>
        public static string RemoveVowels(string text, bool trimEnds)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                var startsWord = i == 0 || char.IsWhiteSpace(text[i - 1]);
                if (startsWord || "aeiouAEIOU".IndexOf(text[i]) < 0)
                    result.Append(text[i]);
            }

            var shortened = trimEnds ? result.ToString().Trim() : result.ToString();
            return shortened.Length < text.Length ? shortened : text.Substring(0, text.Length - 1);
        }
    }
}
