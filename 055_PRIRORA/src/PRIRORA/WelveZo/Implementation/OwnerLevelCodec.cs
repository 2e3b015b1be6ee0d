/*
 * Carries an owner level as one 32-bit word: encoding yields it unchanged, and decoding reads one
 * big-endian word from the stream.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    internal static class OwnerLevelCodec
    {
        public const ushort NumWords = 1;

        public static IEnumerable<uint> SplitFunction(uint ownerLevel)
        {
            yield return ownerLevel;
        }

        public static uint ConnectDevice(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            return BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
