/*
 * Splits 32-bit stamped memory words into a 16-bit header id (low half) and a 16-bit data word
 * (high half). It also formats sequences of them as a hex dump for tracing.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace PRIRORA.IODevice.Memory
{
    public static class StampedWordExtensions
    {
        #region Class constants

        public const uint WordMask = 0xFFFF;

        #endregion

        public static ushort GetHeaderId(this uint idStampedWord) => (ushort)(idStampedWord & WordMask);
        public static IEnumerable<ushort> GetHeaderIds(this IEnumerable<uint> idStampedWords) => idStampedWords.Select(GetHeaderId);

        public static ushort GetWord(this uint idStampedWord) => (ushort)(idStampedWord >> 16);
        public static IEnumerable<ushort> GetWords(this IEnumerable<uint> idStampedWords) => idStampedWords.Select(GetWord);

        public static string ToMemoryFormattedString(this IEnumerable<uint> idStampedWords)
        {
            var theString = new StringBuilder();

            Action<int> writeWordAddress = wordIdx => theString.Append("@").Append(wordIdx.ToString("x3")).Append("  ");

            ushort theWord = 0;

            foreach (var stampedWord in idStampedWords)
            {
                if (theWord % 8 == 0)
                {
                    theString.AppendLine();
                    writeWordAddress.Invoke(theWord);
                }

                theString.Append(stampedWord.GetHeaderId().ToString("x4"));
                theString.Append(":");
                theString.Append(stampedWord.GetWord().ToString("x4"));
                theWord++;
                if (theWord % 8 != 0)
                    theString.Append("|");
            }

            return theString.ToString();
        }
    }
}
