/*
 * Immutable colour value with one byte each for red, green and blue, set only through the
 * constructor.
 */
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.WelveZo {
	[OriginalFeature]
	public struct Colour {
		public readonly byte Red;
		public readonly byte Green;
		public readonly byte Blue;
		
		public Colour(byte red, byte green, byte blue) {
            this = new Colour();
			Red = red;
			Green = green;
			Blue = blue;
		}
	}
}
