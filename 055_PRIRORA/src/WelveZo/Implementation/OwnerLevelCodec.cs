/*
 * Writes an owner level as one 32-bit word and reads it back big-endian. Neither direction checks
 * the range.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class OwnerLevelCodec
    {

        public const ushort WordCount = 1;

        public static IEnumerable<uint> Encode(uint level)
        {
            yield return level;
        }

        public static uint Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            // Any 32-bit value is accepted as a level.
            return reader.ReadUInt32BigEndian();
        }
    }

}
