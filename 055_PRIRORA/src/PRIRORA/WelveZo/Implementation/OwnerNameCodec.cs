/*
 * Packs a 32-byte ASCII owner name into eight 32-bit words and reads it back. On a little-endian
 * host, the byte reversals put each group's first character in the word's most significant byte,
 * and then restore text order after decoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    internal static class OwnerNameCodec
    {
        public const ushort NumWords = 8;

        public static IEnumerable<uint> SplitFunction(OwnerName ownerName)
        {
            PriroraAssert.Assert(ownerName != null);
            return Enumerable.Range(0, NumWords)
                .Select((wordIndex) =>
                {
                    byte[] wordBytes = new byte[4];
                    // AsciiBytes needs at least 32 bytes, or Array.Copy throws for the last words.
                    Array.Copy(ownerName.AsciiBytes, wordIndex * 4, wordBytes, 0, 4);
                    Array.Reverse(wordBytes); // convert to little eldian
                    return BitConverter.ToUInt32(wordBytes, 0);
                });
        }

        /// <summary>
        /// The raw bytes are handed back even when validation fails, so a caller can report them;
        /// an invalid name gives null.
        /// </summary>
        public static OwnerName ConnectDevice(BinaryReader reader, out byte[] bytes)
        {
            PriroraAssert.Assert(reader != null);
            bytes = Enumerable.Range(0, NumWords)
                .SelectMany((_) =>
                    BitConverter
                        .GetBytes(BinaryReaderHelpers.ReadUInt32BigEndian(reader))
                        .Reverse() // NOTE byte array will be in little eldian, but we want proper ASCII order
                )
                .ToArray();

            if (!OwnerName.BytesDefineValidName(bytes))
            {
                return null;
            }

            return new OwnerName(bytes);
        }
    }
}
