/*
 * Writes and reads a single 32-bit word for uint values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    [Type(typeof(uint))]
    internal sealed class UInt32TypeCodec : TypeCodec
    {
        public UInt32TypeCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            // Accepts a boxed uint or int, and an int keeps its bit pattern, so -1 becomes
            // 0xFFFFFFFF. Any other type fails the unboxing cast once the result is enumerated.
            yield return obj is uint ? (uint) obj : (uint) (int) obj;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(
                maxWords >= 1,
                "At least one word is required to decode " + nameof(UInt32)
            );

            return BinaryReaderHelpers.ReadUInt32BigEndian(reader);
        }
    }
}
