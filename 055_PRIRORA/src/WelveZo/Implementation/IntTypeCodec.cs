/*
 * Encodes an int as one word that keeps its bit pattern and decodes one big-endian word back to an
 * int.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(int))]
    internal sealed class IntTypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // The boxed value must be unboxed as int before the cast; -1 becomes 0xFFFFFFFF.
            yield return (uint) (int) obj;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode int");
            // The cast restores the sign, so 0xFFFFFFFF reads back as -1.
            return (int) reader.ReadUInt32BigEndian();
        }
    }
}
