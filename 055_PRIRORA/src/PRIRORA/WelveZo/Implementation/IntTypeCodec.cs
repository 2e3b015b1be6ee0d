/*
 * Encodes an int as one word carrying its two's-complement bits and decodes it back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.WelveZo.Implementation {
	[Type(typeof (int))]
	internal sealed class IntTypeCodec : Streaming.TypeCodec {
		public override IEnumerable<uint> Encode(object obj) {
			// The bits are kept, so -1 encodes as 0xFFFFFFFF and decodes back to -1.
			yield return (uint)(int)obj;
		}

		public override object Decode(BinaryReader reader, uint maxWords) {
			UtilsLib.PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode int");
			return (int)UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader);
		}
	}
}
