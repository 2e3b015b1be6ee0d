/*
 * Builds the FileMetadata attached to each browser item. Directories are flagged when they lie
 * under the system templates path, and files get a display name. Subclasses decide how extensions
 * are stripped and may add zip comments through the helper.
 */
using System;
using System.IO;
using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    public abstract class FileMetadataReader
    {
        protected abstract String GetNameWithoutExtensions(String itemName);
        protected abstract String GetSystemTemplatesDirPath();

        #region Public
        public FileMetadata GetMetadata(DirItem item)
        {
			// Each item goes down exactly one branch, depending on its directory flag.
			return item.IsDirectoryType ? GetDirectoryMetadata(item) : GetFileMetadata(item);
        }

        protected virtual FileMetadata GetFileMetadata(DirItem item)
        {
	        var data = new FileMetadata();

	        GetDisplayName(data, item.ItemFullPath);

	        return data;
        }
		private FileMetadata GetDirectoryMetadata(DirItem dirItem)
		{
			// Ordinal-free StartsWith on the full path, so any directory below the templates path,
			// including the path itself, is flagged.
			return new FileMetadata { IsSystemTemplateItem = dirItem.ItemFullPath.StartsWith(GetSystemTemplatesDirPath()) };
		}

        #endregion

        #region Helper functions

        protected void GetZipFileComments(FileMetadata data, String itemPath)
        {
	        try
	        {
		        data.Notes = FileSystemFuncs.GetComment(itemPath);
	        }
	        catch (Exception)
	        {
		        // Failure to read the comment leaves empty notes instead of failing the whole
		        // listing.
		        data.Notes = "";
	        }
        }

        protected void GetDisplayName(FileMetadata data, String itemPath)
        {
	        // Extensions are stripped only for paths that exist as files. Anything else keeps its
	        // full file name.
	        data.DisplayName = File.Exists(itemPath) ? GetNameWithoutExtensions(Path.GetFileName(itemPath)) : Path.GetFileName(itemPath);
        }
        #endregion

    }
}
