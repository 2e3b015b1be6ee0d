using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel
{
    /// <summary>
    /// Utility methods for use with copy-paste operations
    /// </summary>
    public static class PathCopyPasteUtils
    {
        /// <summary>
        /// Does the given path describe a path that can be used for copy-paste?
        /// </summary>
        /// <param name="pathArgs">The path to check.</param>
        /// <returns><see langword="true"/> if the path is present and its regularity is set. <see langword="false"/> otherwise.</returns>
        public static bool DescribesValidPathForCopyPaste(this RegularityRegularValueEventArgs pathArgs) 
            => pathArgs != null && pathArgs.Regularity != default(AssignerRegularity);
    }
}
