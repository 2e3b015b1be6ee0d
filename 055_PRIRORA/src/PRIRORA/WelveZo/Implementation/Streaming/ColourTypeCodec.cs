/*
 * Encodes a Colour as one 32-bit word; decoding is inherited from the base.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation.Streaming
{
    [Type(typeof(Colour))]
    public class ColourTypeCodec : TypeCodec
    {
        public override IEnumerable<uint> Encode(object obj)
        {
            PriroraAssert.Assert(obj is Colour);
            var colour = (Colour)obj;
            // Red is shifted into bits 16 and up, green into bits 8 to 15, and blue stays low: red
            // 1, green 2, blue 3 gives 0x010203.
            yield return (uint)colour.Red << 16 | (uint)colour.Green << 8 | colour.Blue;
        }
    }
}
