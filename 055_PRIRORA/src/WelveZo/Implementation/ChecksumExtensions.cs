/*
 * Computes a 32-bit rotate-and-add checksum over a sequence of words. Empty input gives 0.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class ChecksumExtensions
    {
        public static uint ComputeChecksum(this IEnumerable<uint> words)
        {
            PriroraAssert.Assert(words != null);

            long num = 0L;
            foreach (uint num2 in words)
            {
                // Rotates right by one bit, so 3 becomes 0x80000001. The mask then keeps the sum
                // within 32 bits.
                num = (num >> 1) + ((num & 1L) << 31);

                num += num2;

                num &= 0xFFFFFFFFL;
            }

            return (uint)num;
        }
    }
}
