/*
 * Hashes a string to a 32-bit value by XORing in each UTF-16 char and multiplying by a prime. A
 * null string gives 0.
 */
namespace GraphicsAssigner
{
    internal sealed class StringHash
    {
        // Create hash using the FNV-1a algorithm
        internal static uint Compute(string text) {
            uint hashedValue = default;
            if (text != null) {
            hashedValue = 0x811c9dc5;
            uint prime = 0x1000193;

            for (int i = 0; i < text.Length; ++i) {
                uint value = text[i];
                hashedValue = (hashedValue ^ value) * prime;
            }
        }
            return hashedValue;
        }
    }
}
