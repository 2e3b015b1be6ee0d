/*
 * Encodes a float as the word holding its IEEE 754 bits and decodes by reading a big-endian word
 * back into a float.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(float))]
    internal sealed class FloatTypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is float);
            // BitConverter uses machine byte order in both directions, so the bits carry over
            // unchanged: 1.0f gives 0x3F800000.
            var bytes = BitConverter.GetBytes((float) obj);
            yield return BitConverter.ToUInt32(bytes, 0);
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode float");
            // Exactly one word is read, whatever maxWords is.
            return BitConverter.ToSingle(BitConverter.GetBytes(reader.ReadUInt32BigEndian()), 0);
        }
    }
}
