namespace PatchRouting
{
    using PRIRORA.TalbeVik.Platform.FileSystem;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Patching IO module specific file metadata reader.
    /// </summary>
    internal class SymbolTreePaneEditor : FileMetadataReader
    {
        /// <summary>
        /// Gets name without its final extension.
        /// </summary>
        /// <param name="itemName">
        /// Name with extension.
        /// </param>
        /// <returns>
        /// Name without extension.
        /// </returns>
        protected override string GetNameWithoutExtensions(string itemName) => FileExtensionUtilsEx.GetNameWithoutFinalExtension(itemName);

        /// <summary>
        /// Gets directory path.
        /// </summary>
        /// <returns>
        /// Directory as string.
        /// </returns>
        protected override string GetSystemTemplatesDirPath() => ProcessUtil.ExecutableDirectory;
    }
}
