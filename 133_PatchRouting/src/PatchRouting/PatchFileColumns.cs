/*
 * Defines six consecutive integer constants, 0 through 5, used as zero-based column positions in
 * the patching file.
 */
namespace PatchRouting
{
    /// <summary>
    /// Columns in the patching file.
    /// </summary>
    internal static class PatchFileColumns
    {
        public const int captionSet = 0;
        public const int urlInitialized = 1;
        public const int generatorID = 2;
        public const int rootManager = 3;
        public const int versionCache = 4;
        public const int previousLog = 5;
    }
}
