/*
 * Adapts the metadata reader used by the patch file browser: names drop only their final
 * extension, and system templates come from the executable's directory.
 */
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace PatchRouting
{
    internal class PatchFileMetadataReader : FileMetadataReader
    {
        protected override string GetNameWithoutExtensions(string itemName) { return itemName.GetNameWithoutFinalExtension(); }

        protected override string GetSystemTemplatesDirPath() { return ProcessUtil.ExecutableDirectory; }
    }
}
