/*
 * Stands for the void type: encoding emits a single zero word, and decoding reads nothing and
 * returns a boxed int zero.
 */
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;

namespace WelveZo.Implementation
{
    [Type(typeof(void))]
    internal sealed class VoidTypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            yield return 0;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            return 0;
        }
    }
}
