/*
 * Converts an AnalogueInputMode to and from a single 32-bit word holding the enum's numeric value.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIRORA.WelveZo.Implementation {
	[Type(typeof (AnalogueInputMode))]
	internal sealed class AnalogueInputModeCodec : Streaming.TypeCodec {
		public override IEnumerable<uint> Encode(object obj) {
			UtilsLib.PriroraAssert.Assert(obj is AnalogueInputMode);
			yield return (uint)(AnalogueInputMode)obj;
		}

		public override object Decode(BinaryReader reader, uint maxWords) {
			UtilsLib.PriroraAssert.Assert(maxWords >= 1, "At least one word is required to decode " + typeof(AnalogueInputMode));
			// Reads exactly one word however large maxWords is, and any value is accepted because
			// the enum cast does not check that a member is defined.
			return (AnalogueInputMode)UtilsLib.BinaryReaderHelpers.ReadUInt32BigEndian(reader);
		}
	}
}
