/*
 * Splits a 64-bit owner id into a high and a low 32-bit word for encoding and joins them back when
 * decoding. An all-zero pair maps to OwnerId.None.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class OwnerIdCodec
    {
        public const ushort WordCount = 2;
        
        public static IEnumerable<uint> Encode(OwnerId id)
        {
            PriroraAssert.Assert(id != null);
            yield return HighWord(id);
            yield return LowWord(id);
        }

        private static uint HighWord(OwnerId id)
        {
            PriroraAssert.Assert(id != null);
            // Example: 0x0000000500000007 gives a high word of 5.
            return ((uint)(id.Value >> 32));
        }

        private static uint LowWord(OwnerId id)
        {
            PriroraAssert.Assert(id != null);
            // The cast keeps only the low 32 bits, so the same id gives a low word of 7.
            return (uint)(id.Value);
        }

        public static OwnerId Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            uint[] words = Enumerable.Range(0, WordCount).Select(_ => reader.ReadUInt32BigEndian()).ToArray();
            // Words come high first, matching Encode.
            return FromWords(words[0], words[1]);
        }

        public static OwnerId FromWords(uint high, uint low)
        {
            // A zero pair yields OwnerId.None instead of a newly built id. Otherwise high 5 and
            // low 7 rebuild 0x0000000500000007.
            return((high==0) && (low==0))
                ? OwnerId.None
                : new OwnerId((((ulong)high)<<32) | low);
        }
    }
}
