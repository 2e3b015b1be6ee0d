/*
 * Encodes a byte array as one 32-bit word per byte and decodes by reading big-endian words back
 * into bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [Type(typeof(byte[]))]
    internal sealed class ByteArrayTypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            var bytes = obj as byte[];
            PriroraAssert.Assert(bytes != null);
            // Each byte is widened, so 0xFF becomes the word 0x000000FF; the sequence is lazy and
            // reads the array only when enumerated.
            return bytes.Select((k) => (uint) k);
        }

        public override object Decode(BinaryReader reader, uint maxWords)
        {
            var values = new List<byte>();
            uint w = 0;
            // Stops after maxWords words or at the end of the stream, whichever comes first;
            // maxWords 0 yields an empty array.
            while (w++ < maxWords && reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Only the low byte of each word is kept.
                values.Add((byte)reader.ReadUInt32BigEndian());
            }
            return values.ToArray();
        }
    }
}
