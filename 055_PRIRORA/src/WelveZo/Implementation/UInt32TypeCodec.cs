using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(uint))]
    internal sealed class UInt32TypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            // The value may be a boxed uint or a boxed int. Negative ints
            // keep their bit pattern, so -1 becomes 0xFFFFFFFF.
            yield return obj is int ? (uint)(int)obj : (uint)obj;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode UInt32");
            return reader.ReadUInt32BigEndian();
        }
    }
}
