using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Static helper for folder listing within a browse limit, file operations with space,
    /// read-only and protection checks, and archive calls forwarded to one shared Archiver.
    /// </summary>
    public static class FileSystemFuncs 
    {
        /// <summary>
        /// 64 KiB buffer for both copy streams.
        /// </summary>
        private const int BufferSize = 65536;
        private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(FileSystemFuncs), SourceLevels.Information);
        private static readonly DiskManager diskMgr = new DiskManager();
        private static readonly Archiver archiver = new Archiver();

        // when files have been successfully copied
        public delegate void FilePathsChangeHandler(IEnumerable<string> filePaths);
        public static event FilePathsChangeHandler UserCopyOperationEvent;

        // Get the dir contents for a given dir
        public static List<DirItem> GetDirContents(LimitDirInfo limitDirInf, IEnumerable<string> searchFilters = null)
        {
            // Directories come first and files after them, each group naturally sorted. Names
            // starting with "." are left out of both.
            try
            {
                // get sub dirs (apply filter)
                var dirList = RecursiveGetDirList(limitDirInf.CurPos);

                // get files (apply supplied filters if any)
                var fileList = RecursiveGetFileList(limitDirInf.CurPos, searchFilters);

                // make sort the list and make DirItems for each item
                var dirContents = dirList.Concat(fileList).ToList();

                // Set the limit position of the DirItems
                dirContents.ForEach(item => item.UpdateBrowseLimit(limitDirInf.Limit.FullName));

                return dirContents;
            }
            catch (Exception e)
            {
                // CurPos may be null here, so the log uses a placeholder text.
                string dirName = limitDirInf.CurPos == null ? "NULL" : limitDirInf.CurPos.FullName;
                Log.TraceEvent(TraceEventType.Error, 0, "GetDirContents: dir '{0}' exception {1}", dirName, e);
                throw new FileOpException(string.Format("Error when reading directory '{0}': {1}", GetBaseName(dirName), e.Message), e);
            }
        }

        public static DirItem GetDirItem(FileInfo fileInf)
        {
            var item = new DirItem(fileInf);
            FileNodeSetup(item);
            return item;
        }

        public static DirItem GetDirItem(DirectoryInfo dirInf)
        {
            var item = new DirItem(dirInf);
            FileNodeSetup(item);
            return item;
        }

        private static IEnumerable<DirItem> RecursiveGetFileList(DirectoryInfo dirInf,
            IEnumerable<string> searchFilter)
        {
            List<FileInfo> files;
            if (searchFilter == null)
            {
                files = dirInf.GetFiles().ToList();
            }
            else
            {
                files = new List<FileInfo>();
                foreach (var pattern in searchFilter)
                {
                    // will return duplicate results if more than one filter pattern is passed
                    files.AddRange(dirInf.GetFiles(pattern));
                }
            }

            // remove any private files from the list, and make make into a DirItem list
            files = files.Where(f => !f.Name.StartsWith(".")).ToList();

            // create DirItems for sorting
            return files.Select(GetDirItem)
                        .OrderBy(d => d.ItemName, NaturalSortComparer.Ascending);
        }

        private static IEnumerable<DirItem> RecursiveGetDirList(DirectoryInfo dirInf)
        {
            return dirInf.GetDirectories()
                         .Where(d => !d.Name.StartsWith("."))
                         .Select(GetDirItem)
                         .OrderBy(d => d.ItemName, NaturalSortComparer.Ascending);
        }

        #region Dir item UI info

        private static void FileNodeSetup(DirItem dirItem)
        {
            try
            {
                // Set the visible path and drive type.
                dirItem.UIPath = diskMgr.GetUserPath(dirItem.ItemFullPath);
                dirItem.UIDriveName = diskMgr.GetDriveUserName(dirItem.ItemFullPath);

                // Set the limit position for the DirItem
                dirItem.UpdateBrowseLimit(dirItem.ItemRoot);
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "MakeDirItemUIInfo: exception {0}", e);
                throw;
            }
        }
        #endregion

        public static DiskManager DiskMgr
        {
            get { return diskMgr; }
        }

        /// <summary>
        /// Navigates to the parent directory, whilst keeping within a designated 'limit' directory path.
        /// This is designed to allow for 'unknown' path navigation
        /// </summary>
        /// <param name="limitDirInf">The limit position and current position</param>
        /// <returns>LimitDirInfo with the updated current position</returns>
        public static LimitDirInfo AscendBrowseDir(LimitDirInfo limitDirInf)
        {
            try
            {
                // Without a parent, or when either directory is missing, the position is returned
                // unchanged.
                if (limitDirInf.CurPos.Parent == null || limitDirInf.CurPos.Exists == false ||
                    limitDirInf.Limit.Exists == false)
                {
                    return limitDirInf;
                }

                // At the limit the position stays put, so browsing never goes above it.
                if (limitDirInf.CurPos.FullName != limitDirInf.Limit.FullName)
                {
                    limitDirInf.CurPos = limitDirInf.CurPos.Parent;
                }
                return limitDirInf;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "AscendBrowseDir: dir '{0}' exception {1}",
                    limitDirInf.CurPos == null ? "NULL" : limitDirInf.CurPos.FullName, e);
                // null signals failure to the caller instead of an exception.
                return null;
            }
        }

        #region change browse directories
        public static LimitDirInfo ChangeBrowseDir(LimitDirInfo curLimitDirInf, string newDirPath, bool createDir = false)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "ChangeBrowseDir called with new='{0}' current='{1}'", newDirPath,
                curLimitDirInf.CurPos == null ? "NULL" : curLimitDirInf.CurPos.FullName);
            try
            {
                // Check that path isn't higher than the browse limit navigation
                if (curLimitDirInf.Limit.Parent != null && CheckPathIsRooted(newDirPath, curLimitDirInf.Limit.Parent.FullName))
                    return curLimitDirInf;

                var newFileInf = new FileInfo(newDirPath);
                var newDirInf = new DirectoryInfo(newDirPath);

                // new path is a file
                if (newFileInf.Exists) return curLimitDirInf;   
                
                // if we need to create a dir
                if (!newDirInf.Exists)
                {
                    // A missing directory changes the position only when createDir is set.
                    // Otherwise the current position is kept.
                    if (createDir)
                    {
                        newDirInf.Create();
                        curLimitDirInf.CurPos = newDirInf;
                    }
                }
                else
                {
                    curLimitDirInf.CurPos = newDirInf;
                }
            }
            catch (Exception e)
            {
                string oldDir = curLimitDirInf.CurPos == null ? "NULL" : curLimitDirInf.CurPos.FullName;

                Log.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDir: cur '{0}' new '{1}' exception {2}",
                    oldDir, newDirPath, e);
                throw new FileOpException(string.Format("Error when changing directory: cur '{0}' new '{1}': {2}",
                    GetBaseName(oldDir), GetBaseName(newDirPath), e.Message), e);
            }
            return curLimitDirInf;
        }

        /// <summary>
        /// Change the browse drive, resets the cur pos to its revised root dir and updates
        /// its limit position to the specified limit directory.
        /// </summary>
        /// <param name="driveName">The drive name of the volume to change to</param>
        /// <param name="rootDir">The revised root directory that the browse dir should be limited to</param>
        /// <returns></returns>
        public static LimitDirInfo ChangeBrowseDrive(string driveName, string rootDir)
        {
            try
            {
                // make sure it is an available drive (this is necessary to support USB/Removable media etc)
                if (!DiskIsReady(driveName))
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: Disk '{0}' is not available", driveName);
                    throw new FileOpException(string.Format("Disk '{0}' is not available", driveName));            
                }
                // Only the first character of driveName selects the drive.
                var limitDirInf = new LimitDirInfo(new DriveInfo(driveName[0].ToString(CultureInfo.InvariantCulture)).Name, rootDir);
                if (!limitDirInf.Limit.Exists)
                {
                    limitDirInf.Limit.Create();
                    // Refresh updates the cached Exists value after Create.
                    limitDirInf.Limit.Refresh();
                }
                return limitDirInf;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "ChangeBrowseDrive: driveName '{0}' rootDir '{1}' exception {2}", driveName, rootDir, e);
                // Failures, including a drive that is not ready, give null.
                return null;
            }
        }
        #endregion

        #region more misc stuff - drive availability, validity checking, temp dir creation, attribute fetching etc
        public static bool DiskIsReady(string diskName)
        {
            // The first character picks the drive letter, so an empty string throws here.
            return  new DriveInfo(diskName[0].ToString(CultureInfo.InvariantCulture)).IsReady;
        }

        /// <summary>
        /// Checks if path exists
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>bool</returns>
        public static bool PathExists(string path)
        {
            return IsValidDir(path) || IsValidFile(path);
        }

        /// <summary>
        /// Checks if a path exists and is a file
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>bool</returns>
        public static bool IsValidFile(string path)
        {
            try
            {
                return new FileInfo(path).Exists;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "IsValidFile: exception {0}", e);
                return false;
            }
        }

        /// <summary>
        /// Checks if a path exists and is a directory
        /// </summary>
        /// <param name="path">The path to check</param>
        /// <returns>bool</returns>
        public static bool IsValidDir(string path)
        {
            try
            {
                return new DirectoryInfo(path).Exists;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "IsValidDir: exception {0}", e);
                return false;
            }
        }
        #endregion

        #region handle copying

        // see UserCopyFiles()

        public static bool CopyFileOrDirectory(string sourcePath, string destDir, WriteMode mode = WriteMode.NoOverWrite,
                                        IEnumerable<string> extensionFilter = null)
        { 
            Log.TraceEvent(TraceEventType.Verbose, 0, "CopyFileOrDirectory called with src '{0}' dest '{1}'", sourcePath, destDir);
            // check if source is path or file
            bool isDir = Directory.Exists(sourcePath);
            bool isFile = File.Exists(sourcePath);

            if (!isDir && !isFile)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid source path for copy '{0}'", sourcePath);
                throw new FileOpException(string.Format("Invalid source path for copy '{0}'", GetBaseName(sourcePath)));                
            }

            if (!Directory.Exists(destDir))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Invalid destination directory for copy '{0}'", destDir);
                throw new FileOpException(string.Format("Invalid directory for copy '{0}'", GetBaseName(destDir)));
            }

            // Both paths get exactly one trailing separator before the prefix test, so "C:\data"
            // is not mistaken for a parent of "C:\data2". Copying "C:\a" into "C:\a\b" is refused
            // here, before any directory is created.
            var fullDestDir = Path.GetFullPath(destDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullSourcePath = Path.GetFullPath(sourcePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (fullDestDir.StartsWith(fullSourcePath))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy directory '{0}' to a subdir of itself '{1}'", sourcePath, destDir);
                throw new FileOpException(string.Format("Cannot copy a directory '{0}' to a subdir of itself '{1}'", GetBaseName(sourcePath), GetBaseName(destDir)));
            }

            if (Equals(Path.GetFullPath(destDir), Path.GetFullPath(sourcePath)))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFileOrDirectory: Cannot copy a directory/file '{0}' onto itself", sourcePath);
                throw new FileOpException(string.Format("Cannot copy a directory/file '{0}' onto itself", GetBaseName(sourcePath)));
            }

            return isDir
                ? CopyDirectory(sourcePath, destDir, true, mode, extensionFilter)
                : CopyFile(sourcePath, destDir, mode, extensionFilter);
        }

        private static bool CopyFile(string sourcePath, string destDir, WriteMode mode, 
                                    IEnumerable<string> extensionFilter = null)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "CopyFile called with src '{0}' dest '{1}'", sourcePath, destDir);
            // filter
            if (extensionFilter != null && extensionFilter.Any(sourcePath.EndsWith) == false)
            {
                Log.TraceEvent(TraceEventType.Verbose, 0, "CopyFile: not copying '{0}' as extension is filtered.", sourcePath);
                return false;
            }

            var src = sourcePath;
            // The file keeps its own name inside destDir.
            var dest = Path.Combine(destDir, Path.GetFileName(src));

            // check source and dest are not the same
            if (Equals(dest, src))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFile: source '{0}' equals dest", dest);
                throw new FileOpException(string.Format("Cannot copy if source and destination are identical '{0}'", GetBaseName(dest)));
            }

            // check if destination file exists - never overwrite if we're not in forceOverwrite mode
            if (mode == WriteMode.NoOverWrite && File.Exists(dest))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFile: destination '{0}' exists", dest);
                throw new FileOpException(string.Format("Cannot copy as destination file '{0}' exists.", GetBaseName(dest)));
            }

            // do the copy
            try
            {
                var srcInf = new FileInfo(src);
                var destInf = new FileInfo(dest);

                if (srcInf.Exists && Directory.Exists(destDir))
                {
                    // Basic data copy
                    using (var srcStream = new FileStream(src, FileMode.Open,
                                                            FileSystemRights.Read, FileShare.None, BufferSize, FileOptions.None))
                    {
                        // Create truncates a file that is already there, which only happens in
                        // ForceOverwrite because NoOverWrite threw earlier. CreateNew makes the
                        // open fail if a file of that name appears after the existence check.
                        FileMode destFileMode = File.Exists(dest) ? FileMode.Create : FileMode.CreateNew;
                        using (var destStream = new FileStream(dest, destFileMode, FileSystemRights.Write, FileShare.None,
                                                                BufferSize, FileOptions.None))
                        {
                            // copy dat
                            srcStream.CopyTo(destStream);
                            // Flush(true) pushes the data to disk before the streams close and
                            // before the attributes are copied.
                            destStream.Flush(true);
                        }
                    }
                    // now metadata copy
                    CopyAttributes(srcInf, destInf);
                }
                else
                {
                    if (!srcInf.Exists)
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing source '{0}'", srcInf.FullName);
                    }
                    if (!Directory.Exists(destDir))
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "CopyFile: missing destination '{0}'", destDir);
                    }
                    throw new FileOpException(string.Format("Missing source '{0}' or destination '{1}' during copy",
                        GetBaseName(src), GetBaseName(destDir)));
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyFile: path '{0}' -> '{1}' exception {2}", src, destDir, e);
                throw new FileOpException(string.Format("Error when copying '{0}' -> '{1}': {2}",
                    GetBaseName(src), GetBaseName(destDir), e.Message), e);
            }
            return true;
        }

        /// <summary>
        /// Copies a directory with all its contents
        /// </summary>
        /// <param name="sourcePath">The source path to copy</param>
        /// <param name="destDir">The destination directory to which sourcePath will be recursively copied</param>
        /// <param name="recurse">copy all sub dirs or not</param>
        /// <param name="mode">write mode</param>
        /// <param name="extensionFilter">only copy files with any of the given extension filters</param>
        /// <returns>bool. true if copy was successful</returns>
        private static bool CopyDirectory(string sourcePath, string destDir, bool recurse, WriteMode mode, IEnumerable<string> extensionFilter = null)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory src '{0}' dest '{1}'", sourcePath, destDir);

            var sourceDirInf = new DirectoryInfo(sourcePath);
            var destDirInf = new DirectoryInfo(destDir);

            if (!sourceDirInf.Exists || !destDirInf.Exists)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Invalid path arguments when copying directory '{0}'", sourcePath);
                throw new FileOpException(string.Format("Invalid path when copying directory '{0}'", sourcePath));
            }
            // Copying a directory into its own parent would target the source itself, for example
            // "C:\p\a" into "C:\p".
            if (Equals(sourceDirInf.Parent.FullName, destDirInf.FullName))
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}' to itself", sourceDirInf.Parent.FullName);
                throw new FileOpException(string.Format("Cannot copy a directory '{0}' onto itself", sourceDirInf.Parent.Name));
            }

            // Check if new dir and name is already being used (by another dir)
            var newSubDirInf  = new DirectoryInfo(Path.Combine(destDir, sourceDirInf.Name));
            var newFileInfDir = new FileInfo(Path.Combine(destDir, sourceDirInf.Name));
            // A file with the same name as the source directory blocks the copy in every mode,
            // because ForceOverwrite only replaces directories.
            if (newFileInfDir.Exists)
            {
                throw new FileOpException(string.Format("Cannot copy a directory '{0}' onto file '{1}'", sourcePath, newFileInfDir.Name));
            }


            // If the dir already exists, we might need to overwrite it - but don't overwrite recursively (this will delete anything that was originally there!!)
            if (newSubDirInf.Exists)
            {
                if (mode == WriteMode.ForceOverwrite)
                {
                    try
                    {
                        // In ForceOverwrite the existing destination directory and everything in
                        // it is removed first. The copy then rebuilds it from the source only, so
                        // files that existed only in the destination are lost.
                        newSubDirInf.Delete(true);
                    }
                    catch (Exception e)
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', exception '{1}'", newSubDirInf.FullName, e);
                        throw new FileOpException(string.Format("Error when trying to replace dir '{0}': {1}", newSubDirInf.Name, e.Message), e);        
                    }
                }
                else
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: cannot copy '{0}', path already exists", newSubDirInf.FullName);
                    throw new FileOpException(string.Format("Copy error, destination dir '{0}' exists.", newSubDirInf.Name));
                }
               }

            // Proceed with the new directory creation.
            try
            {
                newSubDirInf.Create();
                Log.TraceEvent(TraceEventType.Verbose, 0, "CopyDirectory: created dir '{0}'", newSubDirInf.FullName);

            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CopyDirectory: exception during copy of '{0}': {1}", newSubDirInf.FullName, e);
                throw new FileOpException(string.Format("Error when copying'{0}': {1}", newSubDirInf.Name, e.Message), e);
            }

            // Get the files in the directory and copy them to the new location.

            bool success = true;

            var files = sourceDirInf.GetFiles();
            foreach (var fileInf in files)
            {
                // A file skipped by the extension filter returns false, so one skipped file
                // anywhere in the tree makes the whole directory copy return false. MoveFiles then
                // keeps the source directory.
                success &= CopyFile(fileInf.FullName, newSubDirInf.FullName, mode, extensionFilter);
            }

            if (recurse)
            {
                // Copy contained dirs.
                var dirs = sourceDirInf.GetDirectories();
                foreach (var dirInf in dirs)
                {
                    // Subdirectories are always copied recursively, whatever recurse the caller
                    // passed for the top level. The same mode and filter apply all the way down.
                    success &= CopyDirectory(dirInf.FullName, newSubDirInf.FullName, true, mode, extensionFilter);  // recurse
                }
            }
            return success;
        }

        /// <summary>
        /// Copy multiple files to a single destination directory
        /// </summary>
        /// <param name="sourcePaths">The source paths to copy</param>
        /// <param name="destDir">The destination directory to which sourcePath will be recursively copied</param>
        /// <param name="copyMode">Copy mode, overwrite/not overwrite if destination already exists</param>
        /// <param name="extensionFilter">Only copy files with any of the given extension filters</param>
        public static void CopyFiles(List<string> sourcePaths, string destDir, WriteMode copyMode = WriteMode.NoOverWrite, 
                                        IEnumerable<string> extensionFilter = null)
        {
            // The first path that throws stops the loop, and paths copied before it stay copied.
            sourcePaths.ForEach(path => CopyFileOrDirectory(path, destDir, copyMode, extensionFilter));
        }
        #endregion

        #region handle rename
        public static void RenameFile(string oldPathName, string newPathName)
        {
            var newDirInf = new DirectoryInfo(oldPathName);
            // The new name is combined with the parent of the old path. A rooted newPathName
            // replaces that parent entirely.
            var newDir = Path.Combine(newDirInf.Parent.FullName, newPathName);

            var fileInf = new FileInfo(oldPathName);
            if (fileInf.Exists)
            {
                if (!IsReadOnly(fileInf))
                {
                    // ok to rename, but first check the new file name doesn't already exist
                    if (!newDir.ToLower().Equals(oldPathName.ToLower()) && PathExists(newDir))
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied file name '{0}' already exists", newDir);
                        throw new FileOpException(string.Format("Supplied file name '{0}' already exists.", GetBaseName(newDir)));
                    }
                    // do the move
                    fileInf.MoveTo(newDir);
                }
                else
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only file '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only file.");
                }
            }
            else
            {
                Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: source '{0}' does not exist", oldPathName);
                throw new FileOpException(string.Format("Rename: source '{0}' does not exist.", GetBaseName(oldPathName)));
            }
        }

        public static void RenameDir(string oldPathName, string newPathName)
        {
            var oldDirInf = new DirectoryInfo(oldPathName);
            var newDir = Path.Combine(oldDirInf.Parent.FullName, newPathName);
 
            // A directory that does not exist is ignored without an error.
            if (oldDirInf.Exists)
            {
                // Only the directory's own read-only flag is checked, not the flags of its
                // contents.
                if ((oldDirInf.Attributes & FileAttributes.ReadOnly) == 0)
                {
                    // don't allow renaming of the root of the 'user' drive
                    if (oldDirInf.Parent.FullName == oldDirInf.Root.FullName)
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename the top level project directory");
                        throw new FileOpException("Cannot rename the top level project directory.");
                    }
                    // Check the new dir name doesn't already exist
                    if (PathExists(newDir))
                    {
                        Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Supplied directory name '{0}' already exists", newDir);
                        throw new FileOpException(string.Format("Supplied directory name '{0}' already exists.", GetBaseName(newDir)));
                    }
                    // ok to rename, do the move
                    oldDirInf.MoveTo(newDir);
                }
                else
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename read-only dir '{0}'", oldPathName);
                    throw new FileOpException("Cannot rename read-only directory.");
                }
            }
        }
        #endregion

        #region creating, deleting paths etc
        public static string CreateTempDirectory()
        {
            try
            {
                // The random name makes a collision with an existing temp folder unlikely.
                var tempDirName = Path.GetRandomFileName();
                var tempPath = Path.GetTempPath();
                var newDirInf = Directory.CreateDirectory(Path.Combine(tempPath, tempDirName));
                return newDirInf.FullName;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Could not create temp dir with {0}", e.Message);
                // null is returned instead of an exception.
                return null;
            }
        }

        public static FileAttributes GetAttributes(string path)
        {
            FileAttributes attributes;
            try
            {
                var dirInf = new DirectoryInfo(path);
                var fileInf = new FileInfo(path);

                if (fileInf.Exists)
                {
                    attributes = fileInf.Attributes;
                }
                else if (dirInf.Exists)
                {
                    attributes = dirInf.Attributes;
                }
                else
                {
                    // This is caught below and rethrown as a FileOpException without the inner
                    // exception.
                    throw new InvalidOperationException(string.Format("Invalid path '{0}'", GetBaseName(path)));
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", e);
                throw new FileOpException("Error getting attributes for path");
            }
            return attributes;
        }

        /// <summary>
        /// Force delete a directory that is read only or contains read-only files
        /// </summary>
        /// <param name="dirPath">The path of the directory to delete</param>
        public static void ForceDeleteDir(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                try
                {
                    string[] files = Directory.GetFiles(dirPath);
                    string[] dirs = Directory.GetDirectories(dirPath);

                    // delete all files within dir
                    foreach (var file in files)
                    {
                        // Setting Normal clears read-only so that File.Delete can remove the file.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }

                    // recursively delete sub dirs within dir
                    foreach (var dir in dirs)
                    {
                        ForceDeleteDir(dir);
                    }

                    // delete dir
                    File.SetAttributes(dirPath, FileAttributes.Normal);
                    // The delete is non-recursive because the contents were already removed above.
                    // Any file left behind makes it throw and triggers the second try.
                    Directory.Delete(dirPath, false);
                }
                catch (Exception e)
                {
                    Log.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDir: exception {0} when deleting '{1}'", e, dirPath);
                    // The fallback is a recursive delete. If it also fails, its exception reaches
                    // the caller.
                    ForceDeleteDirSecondTry(dirPath);
                }
            }
        }

        private static void ForceDeleteDirSecondTry(string dirPath)
        {
            try
            {
                Directory.Delete(dirPath, true);
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "ForceDeleteDirSecondTry: exception {0} with path '{1}'", e, dirPath);
                throw;
            }
        }
        #endregion

        #region move files
        private static void CheckFreeSpace(IEnumerable<string> sourcePaths, string destDir, bool allowDiffDrives)
        {
            // A copy always checks free space, because UserCopyFiles passes true. A move checks
            // only when the source root and the destination root differ.
            if ( IsDifferentDrive(sourcePaths, destDir)
                || allowDiffDrives)
            {
                var freeSpace = diskMgr.GetAvailableSpace(destDir);

                // The total counts file lengths only, so directory entries add nothing. For
                // example, a folder holding files of 10 and 20 bytes needs 30 bytes.
                var required = GetTotalSize(sourcePaths);

                if (required > freeSpace)
                {
                    throw new FileOpException("Cannot copy/move data: not enough free space on destination drive");
                }
            }
        }

        private static void CheckSourcePaths(IEnumerable<string> sourcePaths, string destDir)
        {
            if (sourcePaths.Any() == false)
            {
                throw new FileOpException("There are no source paths to copy/move");
            }
            // Every source must share one root. IsDifferentDrive looks only at the first path and
            // relies on this.
            if (sourcePaths.Select(Path.GetPathRoot).Distinct().Count() > 1)
            {
                throw new FileOpException("Cannot copy/move data from more than one source drive");
            }
        }

        /// <summary>
        /// Test if the supplied paths are on different drive roots
        /// </summary>
        /// <param name="sourcePaths">The source paths</param>
        /// <param name="destDir">The destination</param>
        /// <returns>bool</returns>
        private static bool IsDifferentDrive(IEnumerable<string> sourcePaths, string destDir)
        {
            // The roots are compared case-insensitively, so "c:\" and "C:\" count as the same
            // drive.
            return !string.Equals(Path.GetPathRoot(sourcePaths.First()).ToUpper(), Path.GetPathRoot(destDir).ToUpper());
        }
 
        // Move by copying each path and deleting the source once copied
        private static void MoveFiles(List<string> sourcePaths, string destDir, 
                                        WriteMode mode = WriteMode.NoOverWrite, 
                                        IEnumerable<string> extensionFilter = null)
        {
            sourcePaths.ForEach(path =>
            {
                if (CopyFileOrDirectory(path, destDir, mode, extensionFilter))
                {
                    // The source is deleted only when the copy returned true, and non-empty
                    // directories are deleted with their contents. A copy that throws stops the
                    // loop and keeps the source and every path after it. Paths moved before that
                    // stay moved.
                    DeletePath(path, true);
                }
            });
        }
        #endregion

        #region deleting

        /// <summary>
        /// Delete a file or dir
        /// </summary>
        /// <param name="path">The file or path that should be deleted</param>
        /// <param name="deleteNonEmptyDirs">If dir should be deleted even if its non-empty</param>
        private static void DeletePath(string path, bool deleteNonEmptyDirs = false)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "DeletePath called with path '{0}', deleteNonEmptyDirs={1}", path, deleteNonEmptyDirs);
            path = Path.GetFullPath(path);

            var dirInfo = new DirectoryInfo(path);
            var fileInfo = new FileInfo(path);
            // Guard against a non-existent file
            if (!dirInfo.Exists && !fileInfo.Exists)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "DeletePath: non-existent path '{0}'", GetBaseName(path));
                throw new FileOpException(string.Format("Invalid path '{0}' for delete.", GetBaseName(path)));                
            }

            try
            {
                if (dirInfo.Exists)
                {
                    dirInfo.Delete(deleteNonEmptyDirs);
                }
                else
                {
                    fileInfo.Delete();
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "DeletePath: delete of '{0}', exception {1}", path, e);
                throw new FileOpException(string.Format("Error when deleting '{0}': {1}", GetBaseName(path), e.Message), e);
            }
        }

        private static void DeletePaths(List<string> sourcePaths, bool deleteNonEmptyDirs = false)
        {
            sourcePaths.ForEach(path => DeletePath(path, deleteNonEmptyDirs));
        }

        // Check that none of the paths (or, optionally, the contents of dirs) are read only
        private static void CheckReadOnly(IEnumerable<string> paths, bool checkContents = false)
        {
            foreach (var path in paths)
            {
                var dirInf = new DirectoryInfo(Path.GetFullPath(path));
                var fileInf = new FileInfo(Path.GetFullPath(path));
                if (dirInf.Exists)
                {
                    if (checkContents)
                    {
                        // The directory itself is the first entry of RecursiveGetFileInfoList, so
                        // a read-only directory fails this check as well as any read-only file
                        // inside it.
                        if (GetReadOnlyContents(path).Any())
                        {
                            throw new FileOpException(string.Format("Directory '{0}' contains read-only files", dirInf.Name));
                        }
                    }
                    else if (IsReadOnly(dirInf))
                    {
                        throw new FileOpException(string.Format("Directory '{0}' is read-only", dirInf.Name));
                    }
                }
                // Files are checked here whether or not checkContents is set.
                if (fileInf.Exists && IsReadOnly(fileInf))
                {
                    throw new FileOpException(string.Format("Directory '{0}' is read-only.", fileInf.Name));
                }
            }
        }

        // Get a list of any dir/file contents that are read only
        private static IEnumerable<FileSystemInfo> GetReadOnlyContents(string path)
        {
            return RecursiveGetFileInfoList(path).Where(IsReadOnly);
        }

        // return a size total for a path that contains files
        private static long GetPathSize(string path)
        {
            // Ignore dirs
            var fileList = RecursiveGetFileInfoList(path).Select(fsObject => fsObject as FileInfo)
                                            .Where(fileInfo => fileInfo != null);
            return fileList.Sum(fileInf => fileInf.Length);
        }

        // Get the total size of a list of project paths
        private static long GetTotalSize(IEnumerable<string> paths)
        {
            return paths.Sum(GetPathSize);
        }
        #endregion

        #region recursion type functions
        // Recursively get a FileSystemInfo for a dir, and each sub path
        private static IEnumerable<FileSystemInfo> RecursiveGetFileInfoList(string path)
        {
            var infoList = new List<FileSystemInfo>();
            try
            {
                var dirInf = new DirectoryInfo(path);
                var fileInf = new FileInfo(path);
                if (dirInf.Exists)
                {
                    infoList.Add(dirInf);
                    foreach (var fileSysInfo in dirInf.EnumerateFileSystemInfos())
                    {
                        // The list is rebuilt for each child entry. Any exception ends the walk
                        // for that path and returns what was gathered so far, so sizes and
                        // read-only checks only cover the entries reached.
                        infoList = infoList.Concat(RecursiveGetFileInfoList(fileSysInfo.FullName)).ToList();
                    }
                }
                if (fileInf.Exists)
                {
                    infoList.Add(fileInf);
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "RecursiveGetFileInfoList: exception {0}", e);
            }
            return infoList;
        }

        private static void CopyAttributes(FileSystemInfo source, FileSystemInfo destination)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "CopyAttributes: src= '{0}' dest= '{1}'", source, destination);

            // Refresh reloads the attributes from disk so that values cached before the write are
            // not used.
            source.Refresh();
            destination.Refresh();
            destination.Attributes = source.Attributes;
        }
        #endregion

        #region other helpers
        private static bool CheckPathIsRooted(string path, string envRoot)
        {
            try
            {
                // This returns true when envRoot is the path itself or lies below it, that is when
                // path is envRoot or one of its ancestors. For example, path "C:\" and envRoot
                // "C:\proj" give true, while path "C:\proj\x" gives false.
                bool isExactlyEnvRoot = Path.GetFullPath(envRoot).Equals(Path.GetFullPath(path));
                bool isChildOfEnvRoot =
                    Path.GetFullPath(envRoot).StartsWith(Path.GetFullPath(path + Path.DirectorySeparatorChar));
                return isExactlyEnvRoot || isChildOfEnvRoot;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "CheckPathIsRooted: exception {0}", e);
                // When the paths cannot be resolved, the answer is true. Callers treat that as
                // blocked or protected rather than allowed.
                return true;
            }
        }

        #endregion

        #region userified operations
        public static DirectoryInfo UserCreateNewFolder(string folderPath)
        {
            Log.TraceEvent(TraceEventType.Information, 0, "UserCreateNewFolder: trying to create new folder '{0}'", folderPath);
            try
            {
                var pathInfo = new DirectoryInfo(folderPath);

                // confirm dir doesn't exist already
                if (pathInfo.Exists)
                {
                    throw new FileOpException("Cannot create folder '" + GetBaseName(folderPath) + "' as it already exists");
                }
                pathInfo.Create();
                return pathInfo;
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "UserCreateNewFolder: path '{0}' exception {1}", folderPath, e);
                throw new FileOpException(string.Format("Cannot create folder '{0}': {1}", GetBaseName(folderPath), e.Message), e);
            }
        }

        /// <summary>
        /// Copy a series of files/folders to a directory
        /// </summary> 
        /// <param name="sourcePaths">A list of source paths to copy</param>
        /// <param name="destDir">The dest directory for the copy</param>
        /// <param name="extensionFilter">only copy files with any of the given extension filters</param>
        public static void UserCopyFiles(List<string> sourcePaths, string destDir, IEnumerable<string> extensionFilter = null)
        {
            sourcePaths.ForEach(file => Log.TraceEvent(TraceEventType.Information, 0, "UserCopyFiles: copy path '{0}' to '{1}'", file, destDir));

            CheckSourcePaths(sourcePaths, destDir);
            CheckFreeSpace(sourcePaths, destDir, true);

            // Only the destination itself is checked for read-only here. Read-only sources may be
            // copied.
            CheckReadOnly(new List<string> { destDir }, false);
            CopyFiles(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);

            // call copy operation event, if subscribed
            if (UserCopyOperationEvent != null)
            {
                UserCopyOperationEvent(sourcePaths);
            }
        }

        /// <summary>
        /// Move a series of files/folders from the source list to a directory
        /// </summary> 
        /// <param name="sourcePaths">A list of source paths to move</param>
        /// <param name="destDir">The dest directory for the move</param>
        /// <param name="doNotDeleteList">Paths that are related to the current project and which shouldn't be deleted</param>
        /// <param name="extensionFilter">only move files with any of the given extension filters, or an empty list</param>
        public static void UserMoveFiles(List<string> sourcePaths, string destDir, IEnumerable<Tuple<string,string>> doNotDeleteList, IEnumerable<string> extensionFilter)
        {
            sourcePaths.ForEach(file => Log.TraceEvent(TraceEventType.Information, 0, "UserMoveFiles: move file '{0}' to '{1}'", file, destDir));

            // Check move intent (path is valid and source is different to destination etc)
            CheckSourcePaths(sourcePaths, destDir);
            CheckFreeSpace(sourcePaths, destDir, false);

            // Check if any files are read only
            CheckReadOnly(sourcePaths, true);
            CheckReadOnly(new List<string> { destDir }, false);

            // Check if files are part of a project, link or required config
            CheckFileOpIntent(sourcePaths, doNotDeleteList);

            // do the move
            try
            {
                MoveFiles(sourcePaths, destDir, WriteMode.NoOverWrite, extensionFilter);
 
            }
            catch (FileOpException) 
            { 
                throw; 
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "MoveFiles: dest '{0}' exception {1}", destDir, e);
                throw new FileOpException(string.Format("Error during move to '{0}' {1}", GetBaseName(destDir), e.Message), e);
            }       
        }

        // User version deletes multiple paths
        public static void UserDeleteFiles(List<string> paths, IEnumerable<Tuple<string, string>> doNotDeleteList)
        {
            paths.ForEach(path => Log.TraceEvent(TraceEventType.Information, 0, "UserDeleteFiles: delete path '{0}'", path));
            CheckReadOnly(paths, true);
            CheckFileOpIntent(paths, doNotDeleteList);
            // The default deleteNonEmptyDirs is false, so a directory that still has contents
            // makes DeletePath throw. Paths deleted before that one stay deleted.
            DeletePaths(paths);
        }

        public static void UserRenamePath(string path, string newName, IEnumerable<Tuple<string, string>> doNotRenameList)
        {
            Log.TraceEvent(TraceEventType.Information, 0, "UserRenamePath: called with path '{0}', new name '{1}'", path, newName);
            // Check if file is part of a project, link or required config
            var fileIsProtected = CheckPath(new List<string> { path }, doNotRenameList);

            if (fileIsProtected != null)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "RenamePath: Cannot rename: '{0}' is part of '{1}'",
                    GetBaseName(path), fileIsProtected.Item2);
                throw new FileOpException(string.Format("Cannot rename: '{0}' is part of {1}.", GetBaseName(path), fileIsProtected.Item2));           
            }

            // do the rename operation			
            if (Directory.Exists(path))
            {
                RenameDir(path, newName);
            }
            else
            {
                RenameFile(path, newName);
            }
        }

        public static void UserSetAttributes(List<string> pathList, FileAttributes newAttributes)
        {
            pathList.ForEach(path => UserSetAttributes(path, newAttributes));
        }

        public static void UserSetAttributes(string path, FileAttributes newAttributes)
        {
            Log.TraceEvent(TraceEventType.Information, 0, "UserSetAttributes: called with path='{0}', attributes='{1}'", path, newAttributes);
            try
            {
                var dirInfo = new DirectoryInfo(path);
                var fileInfo = new FileInfo(path);
                // A file is checked before a directory, and the attributes are replaced as a whole
                // rather than combined.
                if (fileInfo.Exists)
                {
                    fileInfo.Attributes = newAttributes;
                }
                else if (dirInfo.Exists)
                {
                    dirInfo.Attributes = newAttributes;
                }
                else
                {
                    throw new InvalidOperationException(string.Format("Invalid path '{0}'", GetBaseName(path)));
                }
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "SetAttributes: path '{0}' Exception {1} ", path ?? "null", e);
                throw new FileOpException("Error setting attributes on path");
            }
        }
        #endregion

        #region file path validation
        /// <summary>
        /// Check if any of the given paths are being used to
        /// construct a project, a link to a project, or config info.
        /// </summary>
        /// <param name="pathList">The paths that we need to check</param>
        /// <param name="doNotList">The project paths etc for the current project, that cannot be removed or renamed</param>
        private static void CheckFileOpIntent(IEnumerable<string> pathList, IEnumerable<Tuple<string, string>> doNotList)
        {
            // perform the check
            var pathCheckResult = CheckPath(pathList, doNotList);

            // if not null, then one of the files is already part of a path that cannot be changed
            if (pathCheckResult != null)
            {
                throw new FileOpException(string.Format("Cannot modify this file path ({0})", Path.GetFileName(pathCheckResult.Item2)));
            }
        }

        private static Tuple<string, string> CheckPath(IEnumerable<string> checkList, IEnumerable<Tuple<string, string>> doNotList)
        {
            // null means no path in checkList matched any protected entry. A null doNotList also
            // gives null, so nothing is protected.
            var firstOrDefault = default(Tuple<string, string>);

            // get the path to check for
            if (doNotList != null)
            {
                // The list is materialised once so that each path checks the same entries without
                // enumerating doNotList again.
                var relatedPathList = doNotList.ToList();

                foreach (var path in checkList)
                {
                    // A local copy is taken so that the lambda reads the current path of this
                    // iteration.
                    var localPath = path;
                    // A path is protected when it is a protected Item1 or an ancestor of one.
                    // Deleting or renaming a folder that contains a project path is therefore
                    // blocked too.
                    firstOrDefault = relatedPathList.FirstOrDefault(relatedPath => CheckPathIsRooted(localPath, relatedPath.Item1));
                    if (firstOrDefault != null)
                    {
                        break;
                    }
                }
            }
            return firstOrDefault;
        }

        private static string GetBaseName(string path)
        {
            try
            {
                // This keeps the text after the last backslash. For example, "C:\a\b.txt" gives
                // "b.txt", a path with a trailing backslash gives an empty string, and a null path
                // reaches the catch and gives "?".
                var startPos = path.LastIndexOf("\\", StringComparison.Ordinal);
                return (startPos >= 0 ? path.Substring(startPos) : path).Replace("\\", "");
            }
            catch (Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "GetBaseName: exception {0}", e);
                return "?";
            }
        }

        private static bool IsReadOnly(FileSystemInfo fileInfo)
        {
            return (fileInfo.Attributes & FileAttributes.ReadOnly) != 0;
        }
        #endregion

        #region ZIP related
        public static void Zip(string zipFilePath, string dirPath, string comment = "")
        {
            archiver.Zip(zipFilePath, dirPath, comment);
        }

        public static void UnZip(string zipFilePath, string unpackDestPath)
        {
            archiver.UnZip(zipFilePath, unpackDestPath);
        }

        public static string GetComment(string zipFilePath)
        {
            return archiver.GetComment(zipFilePath);
        }

        public static void SetComment(string zipFilePath, string comment)
        {
            archiver.SetComment(zipFilePath, comment);
        }

        public static void ReadZipEntryToStream(string zipFilePath, string fileEntryPath, Stream s)
        {
            archiver.ReadZipEntryToStream(zipFilePath, fileEntryPath, s);
        }

        public static IEnumerable<ZipEntryStreamData> TryGetZipEntryStreamDatas(string zipFilePath,
            IEnumerable<string> zipEntryPaths)
        {
            return archiver.TryGetZipEntryStreamDatas(zipFilePath, zipEntryPaths);
        }

        public static bool ZipEntryExists(string zipFilePath, string fileEntryPath)
        {
            return archiver.ZipEntryExists(zipFilePath, fileEntryPath);
        }

        public static void WriteZipEntryViaStream(string zipFilePath, string zipFileEntry, Stream s)
        {
            archiver.WriteZipEntryViaStream(zipFilePath, zipFileEntry, s);
        }

        public static void DiagPrintZipEntries(string zipFilePath)
        {
            archiver.DiagPrintZipEntries(zipFilePath);
        }

        #endregion
    }
}
