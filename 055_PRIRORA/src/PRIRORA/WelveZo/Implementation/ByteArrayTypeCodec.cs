/*
 * Encodes a byte array as one word per byte, and decodes words back into bytes until maxWords are
 * read or the stream ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.WelveZo.Implementation {
	[Type(typeof (byte[]))]
	internal sealed class ByteArrayTypeCodec : Streaming.TypeCodec {
		public override IEnumerable<uint> Encode(object obj) {
			var bytes = obj as byte[];
			UtilsLib.PriroraAssert.Assert(bytes != null);
			// Each byte becomes a word from 0 to 255, so a 3-byte array yields 3 words.
			return bytes.Select(valuesDisposed => (uint)valuesDisposed);
		}

		public override object Decode(BinaryReader reader, uint maxWords) {
			var bytes = new List<byte>();
			// A maxWords of 0 returns an empty array; the stream must support Position and Length.
			for (var count = 0u; count++ < maxWords && reader.BaseStream.Position < reader.BaseStream.Length; )
				bytes.Add((byte)UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader));
			return bytes.ToArray();
		}
	}
}
