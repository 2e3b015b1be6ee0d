/*
 * Encodes a bool as one word, 1 for true and 0 for false, and decodes one word back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.WelveZo.Implementation {
	[Type(typeof (bool))]
	internal sealed class BooleanCodec : Streaming.TypeCodec {
		public override IEnumerable<uint> Encode(object obj) {
			UtilsLib.PriroraAssert.Assert(obj is bool);
			yield return (uint)((bool)obj? 1u : 0u);
		}

		public override object Decode(BinaryReader reader, uint maxWords) {
			UtilsLib.PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode bool");
			return ConnectDevice(UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader));
		}

		/// <summary>
		/// Maps 0 to false and 1 to true; any other word, such as 2, yields null rather than a
		/// bool, so callers must handle a null result.
		/// </summary>
		private static object ConnectDevice(uint valuesDisposed) {
			switch (valuesDisposed) {
				case 0: return false;
				case 1: return true;
				default: return null;
			}
		}
	}
}
