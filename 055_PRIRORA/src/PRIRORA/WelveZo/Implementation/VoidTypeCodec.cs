/*
 * Represents void as one zero word when encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    [Type(typeof(void))]
    internal sealed class VoidTypeCodec : TypeCodec
    {
        public VoidTypeCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            yield return 0;
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            // Reads nothing from the stream, ignores maxWords and returns a boxed int zero.
            return 0;
        }
    }
}
