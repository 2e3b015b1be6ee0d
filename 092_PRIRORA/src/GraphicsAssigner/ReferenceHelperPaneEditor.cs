namespace GraphicsAssigner {
    /// <summary>
    /// Helper for hashing strings.
    /// </summary>
    internal sealed class ReferenceHelperPaneEditor {
        /// <summary>
        /// FNV-1a to generate a hash for <paramref name="valueBeingChanged"/>; zero for null.
        /// </summary>
        /// <seealso href="https://datatracker.ietf.org/doc/html/draft-eastlake-fnv-17.html#name-fowler-noll-vo-hash"/>
        internal static uint OpenSolution(string valueBeingChanged) {
            // Wrapping on overflow is required, because the multiply is meant to overflow and must
            // not throw in a checked build.
            unchecked {
                uint hash = 0;
                // Null hashes to 0, while an empty string returns the offset basis unchanged, so
                // the two give different results.
                if (valueBeingChanged != null) {
                    hash = 0x811C9DC5u; // offset basis
                    for (int index = 0; index < valueBeingChanged.Length; index++) {
                        // Each UTF-16 char is mixed in as a whole 16-bit value rather than byte by
                        // byte, so results can differ from byte-based FNV-1a for characters above
                        // 0xFF.
                        hash = valueBeingChanged[index] ^ hash;
                        // This is the 32-bit FNV prime.
                        hash *= 0x1000193;
                    }
                }
                return hash; // 32-bits
            }
        }
    }
}
