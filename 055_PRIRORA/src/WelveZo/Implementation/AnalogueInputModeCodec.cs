/*
 * Encodes an AnalogueInputMode as one word holding its numeric value. Decoding casts a big-endian
 * word back to the enum. The Type attribute links this codec to that enum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.WelveZo.Implementation.Streaming;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    [PRIRORA.WelveZo.Type(typeof(PRIRORA.WelveZo.AnalogueInputMode))]
    internal sealed class AnalogueInputModeCodec : TypeCodec
    {
        public AnalogueInputModeCodec()
        {
        }

        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is PRIRORA.WelveZo.AnalogueInputMode);

            yield return (uint)((PRIRORA.WelveZo.AnalogueInputMode)obj);
        }

        /// <summary>
        /// Exactly one word is consumed even if maxWords is larger.
        /// </summary>
        public override object Decode(BinaryReader reader, uint maxWords)
        {
            PriroraAssert.Assert(maxWords >= 1U, "At least one word is required to decode " + typeof(PRIRORA.WelveZo.AnalogueInputMode));

            // There is no range check, so a number that matches no named member still casts to the
            // enum.
            return (PRIRORA.WelveZo.AnalogueInputMode)reader.ReadUInt32BigEndian();
        }
    }
}
