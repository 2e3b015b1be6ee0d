/*
 * Encodes a float as one word holding its raw bit pattern and rebuilds the float from that word.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.WelveZo.Implementation {
	[Type(typeof (float))]
	internal sealed class FloatTypeCodec : Streaming.TypeCodec {
		public override IEnumerable<uint> Encode(object obj) {
			UtilsLib.PriroraAssert.Assert(obj is float);
			var value = (float)obj;
			var bytes = BitConverter.GetBytes(value);
			// GetBytes and ToUInt32 use the same byte order, so the word equals the float's IEEE
			// bits; 1.0f gives 0x3F800000.
			yield return BitConverter.ToUInt32(bytes, 0);
		}

		public override object Decode(BinaryReader reader, uint maxWords) {
			UtilsLib.PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode float");
			// Reverses Encode by turning the word back into bytes and reading them as a float.
			return BitConverter.ToSingle(BitConverter.GetBytes(UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader)), 0);
		}
	}
}
