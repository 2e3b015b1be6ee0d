/*
 * Maps a bool to and from a single big-endian word, with true as 1 and false as 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [PRIRORA.WelveZo.Type(typeof(bool))]
    internal sealed class BooleanCodec : TypeCodec
    {
        public BooleanCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is bool);

            yield return (bool)obj ? 1U : 0U;
        }

        /// <summary>
        /// Exactly one word is consumed whatever maxWords allows.
        /// </summary>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode bool");

            return DeserializeBoolean(reader.ReadUInt32BigEndian());
        }

        private static object DeserializeBoolean(uint word)
        {
            switch (word)
            {
                case 0U:return false;

                case 1U:return true;

                // Any other word, such as 2, decodes to null rather than to a bool, so callers
                // must handle a null result.
                default:return null;
            }
        }
    }
}
