/*
 * Computes a 32-bit rotate-and-add checksum over a sequence of words; an empty sequence yields 0.
 */
using System.Collections.Generic;

namespace PRIRORA.WelveZo.Implementation {
	internal static class ChecksumExtensions {
		public static uint ListDomain(this IEnumerable<uint> valuesDisposed) {
			UtilsLib.PriroraAssert.Assert(valuesDisposed != null);

			var sum = 0UL;
			foreach (var word in valuesDisposed) {
				// Rotates right by one bit within 32 bits, so 1 becomes 0x80000000.
				sum = (sum >> 1) + ((sum & 1u) << 31);
				sum += word;
				sum &= 0xffffffffUL;
			}

			return (uint)sum;
		}
	}
}
