/*
 * Gathers log files into timestamped run folders under the base log directory, zips each folder in
 * the background, then deletes the oldest zips until their total size fits a limit. ArchiveLogs
 * runs only while holding a named mutex. It first re-zips any folder that still has a same-named
 * zip beside it, then archives the current log directory. Init wires ArchiveFile to a
 * SeveritySetter event, which zips single files in place once they are no longer locked. The only
 * state shared between these paths is the directory layout under SystemFilePaths.BaseLogFileDir
 * and CurrentLogFileDir.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ICSharpCode.SharpZipLib.Zip;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public static class LogFileArchiver
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("LogFileArchiver", SourceLevels.Information);

        public static void Init()
        {
            // The sender argument is ignored. Each call adds another handler, so calling Init
            // twice makes every event archive the same file twice.
            Singleton<SeveritySetter>.Instance.FileAvailableForArchiving += (x, y) => ArchiveFile(y);
        }

        public static void ArchiveLogs(long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore = null)
        {
            try
            {
                // A named mutex is shared with any other process that opens the same name, so at
                // most one of them archives at a time.
                using (Mutex mutex = new Mutex(false, "Contoso Archive Logs"))
                {
                    bool hasLock = false;

                    try
                    {
                        // Covers reset code being called far too many times, because the previous application instance
                        // crashed, but left the lock behind.
                        try
                        {
                            // A zero timeout never blocks. If another holder has the lock, this
                            // call returns without archiving and without logging anything.
                            hasLock = mutex.WaitOne(0);
                        }
                        catch (AbandonedMutexException)
                        {
                            // An abandoned mutex still passes ownership to this thread, so
                            // archiving goes ahead.
                            hasLock = true;
                        }

                        if (hasLock)
                        {
                            ArchiveIncompleteDirectories(maxArchivedLogFileSizeBytes, logfilesToIgnore);
                            ArchiveRunLogs(new DirectoryInfo(SystemFilePaths.CurrentLogFileDir), maxArchivedLogFileSizeBytes, logfilesToIgnore);
                        }
                    }
                    finally
                    {
                        if (hasLock)
                        {
                            // Releasing a mutex this thread does not own would throw, hence the
                            // hasLock guard.
                            mutex.ReleaseMutex();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and swallowed, so callers never see an exception from
                // archiving.
                traceSource.TraceEvent(TraceEventType.Error, 0, "ArchiveLogs failed with: {0}", e);
            }
        }

        private static void ArchiveIncompleteDirectories(long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore)
        {
            var di = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
            var subDirectories = di.EnumerateDirectories();
            var files = di.EnumerateFiles();
            // A subdirectory counts as incomplete when a zip with its exact name sits beside it,
            // e.g. folder Run_A next to Run_A.zip. ArchiveDirectory deletes a folder only after
            // its zip is written, so a folder and zip that both exist mean zipping stopped part
            // way.
            var incompleteDirectories = subDirectories.Where(p => files.Any(f => f.Extension == ".zip" && Path.GetFileNameWithoutExtension(f.Name) == p.Name));

            foreach (DirectoryInfo directory in incompleteDirectories)
            {
                FileInfo fileInfo = new FileInfo(Path.Combine(di.FullName, directory.Name + ".zip"));
                traceSource.TraceEvent(TraceEventType.Warning, 0, "Incomplete zip found: {0}, rezipping now", fileInfo.Name);
                // The partial zip must go before the folder is re-archived, or TrimZips would
                // count it and a later pass would flag the folder again.
                fileInfo.Delete();
                ArchiveRunLogs(directory, maxArchivedLogFileSizeBytes, logfilesToIgnore);
            }
        }

        private static void ArchiveRunLogs(DirectoryInfo logDirectory, long maxArchivedLogFileSizeBytes, List<string> logfilesToIgnore)
        {
            // Each build type is handled separately. The SyslogMessages patterns do not depend on
            // s, so those files are moved on the first pass that finds any match, and later passes
            // find them gone.
            foreach (var s in PRIRORA.UtilsLib.ProcessUtil.BuildTypes)
            {
                var fileInfos = logDirectory.EnumerateFiles("*" + s + ".log").ToList();
                fileInfos.AddRange(logDirectory.EnumerateFiles("*" + s + "_Cont.log"));
                fileInfos.AddRange(logDirectory.EnumerateFiles("*" + s + ".zip"));
                fileInfos.AddRange(logDirectory.EnumerateFiles("*" + s + "_Cont.zip"));
                fileInfos.AddRange(logDirectory.EnumerateFiles("SyslogMessages_*.log"));
                fileInfos.AddRange(logDirectory.EnumerateFiles("SyslogMessages_*.zip"));

                if (fileInfos.Count > 0)
                {
                    // Sorting oldest first makes First() the earliest creation time. Dump files
                    // are appended after the sort, so they never set the folder's timestamp.
                    fileInfos.Sort((one, other) => one.CreationTime < other.CreationTime ? -1 : one.CreationTime > other.CreationTime ? 1 : 0);

                    var creationDate = fileInfos.First().CreationTime;
                    var minidumpFiles = logDirectory.EnumerateFiles("*.dmp");
                    // Dumps are only collected once some log matched, so they join the first build
                    // type that has logs.
                    fileInfos.AddRange(minidumpFiles);

                    // The folder name takes the form Run_<timestamp>_<s>, with _DMP added when any
                    // .dmp exists. CreateDirectory returns an existing folder rather than failing,
                    // so runs with the same timestamp and type share a folder.
                    var newDirectory = Directory.CreateDirectory(
                        Path.Combine(SystemFilePaths.BaseLogFileDir, string.Format(CultureInfo.InvariantCulture, "Run_{0}_{1}{2}",
                            creationDate.ToString("yyyy_MM_dd_HH_mm_ss", CultureInfo.InvariantCulture), s, minidumpFiles.Any() ? "_DMP" : "")));

                    var movedAny = false;
                    foreach (var file in fileInfos)
                    {
                        try
                        {
                            // Matching is by exact, case-sensitive file name only, not by path.
                            if (logfilesToIgnore != null && logfilesToIgnore.Contains(file.Name))
                            {
                                traceSource.TraceEvent(TraceEventType.Information, 0, "Asked not to archive log file \"{0}\"", file.Name);
                            }
                            else
                            {
                                // One probe is made, with no waiting. A file still held open, such
                                // as the active log, stays where it is.
                                var canArchive = IsFileInUse(file.FullName) == false;
                                if (canArchive)
                                {
                                    // A move that throws, for example because the target name
                                    // already exists, is caught below so that the remaining files
                                    // are still processed.
                                    file.MoveTo(Path.Combine(newDirectory.FullName, file.Name));
                                    movedAny = true;
                                }
                                else
                                {
                                    traceSource.TraceEvent(TraceEventType.Information, 0, "Not archiving log file \"{0}\". File is in use.", file.FullName);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot archive log file \"{0}\" with: {1}", file.FullName, e);
                        }
                    }
                    if (movedAny)
                    {
                        // ArchiveRunLogs returns without waiting. TrimZips runs after
                        // ArchiveDirectory finishes, whether that succeeded or not, and these
                        // tasks run outside the mutex.
                        Task.Run(() => ArchiveDirectory(newDirectory)).ContinueWith((x) => TrimZips(maxArchivedLogFileSizeBytes), TaskScheduler.Default);
                    }
                    else
                    {
                        try
                        {
                            // A non-recursive delete throws if the folder is not empty. The
                            // exception is logged, and the folder stays.
                            newDirectory.Delete();
                        }
                        catch (Exception e)
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot delete empty directory with: {0}", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the thread pool. It waits up to 5 s for the file to be free, then zips it beside
        /// itself (dir\x.log becomes dir\x.zip holding entry x.log) and deletes the original. A
        /// file that stays locked is only logged.
        /// </summary>
        public static void ArchiveFile(FileCanBeArchivedEventArgs file)
        {
            Task.Run(() =>
            {
                try
                {
                    if (WaitForFileNotInUse(file.Path, 5000))
                    {
                        // A null or empty path reaches this point because File.Exists returns
                        // false for it, which makes the wait report the file as not in use.
                        if (string.IsNullOrEmpty(file.Path))
                        {
                            return;
                        }

                        var baseDirectory = Path.GetDirectoryName(file.Path);
                        var archiveName = Path.ChangeExtension(file.Path, "zip");
                        var entry = Path.GetFileName(file.Path);
                        // zip up file.Path to file.Directory\file.Directory.zip and delete file.Path
                        new FastZip().CreateZip(archiveName, baseDirectory, false, entry);
                        // The original is deleted only after CreateZip returns, so a failed zip
                        // leaves the log in place.
                        File.Delete(file.Path);
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Warning, 0, "Could not archive file '" + file.Path + "' as the file is still in use.");
                    }
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Could not archive file with: {0}", e);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// The zip path is the folder path with a .zip extension, e.g. Base\Run_A becomes
        /// Base\Run_A.zip, placed beside the folder and including subfolders. The folder is deleted
        /// only after the zip is written, and this is the pair ArchiveIncompleteDirectories detects
        /// when that step never happens.
        /// </summary>
        private static void ArchiveDirectory(DirectoryInfo directory)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ArchiveDirectory");
                var baseDirectory = directory.FullName;
                var archiveName = Path.ChangeExtension(baseDirectory, "zip");
                // zip directory to directory.zip
                new FastZip().CreateZip(archiveName, baseDirectory, true, null);
                directory.Delete(true);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ArchiveDirectory failed with: {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Sizes are compared after FileLengthToDiskSize conversion. Example: zips of 40, 30 and 50
        /// MB, oldest first, against a 100 MB limit give a total of 120, so the 40 MB zip is
        /// deleted, leaving 80, and the loop stops.
        /// </summary>
        private static void TrimZips(long maxArchivedLogFileSizeBytes)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TrimZips");
                // ensure total size of zips is within the maximum allowed size
                var directoryInfo = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
                // The search covers zips in subfolders too, as well as any zip still being written
                // by a concurrent ArchiveDirectory.
                var filesByAge = directoryInfo.EnumerateFiles("*.zip", SearchOption.AllDirectories).ToList();
                filesByAge.Sort((x, y) => x.CreationTime < y.CreationTime ? -1 : x.CreationTime > y.CreationTime ? 1 : 0);

                var totalSizeInBytes = filesByAge.Sum(x => x.Length).FileLengthToDiskSize();
                if (totalSizeInBytes > maxArchivedLogFileSizeBytes)
                {
                    traceSource.TraceEvent(TraceEventType.Warning, 0, "Zip files have exceeded maximum size ({0} B vs {1} B). Trimming zips.", totalSizeInBytes, maxArchivedLogFileSizeBytes);
                }

                var deletedFileCount = 0;
                // The count bound ends the loop once every zip has been tried, even if the limit
                // is still exceeded, for example with a limit of 0.
                while (totalSizeInBytes > maxArchivedLogFileSizeBytes && deletedFileCount < filesByAge.Count)
                {
                    var fileSizeInBytes = filesByAge[deletedFileCount].Length.FileLengthToDiskSize();
                    try
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Deleting file {0}", filesByAge[deletedFileCount].FullName);
                        filesByAge[deletedFileCount].Delete();
                    }
                    catch (Exception e)
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Cannot delete file {0} with: {1}.", filesByAge[deletedFileCount].FullName, e);
                    }

                    // The size is subtracted even when the delete failed, so a locked zip counts
                    // as freed and the loop moves on instead of retrying it.
                    totalSizeInBytes -= fileSizeInBytes;
                    deletedFileCount += 1;
                }
                if (deletedFileCount > 0)
                {
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Deleted {0} files. Size is now {1} B.", deletedFileCount, totalSizeInBytes);
                }

                // delete empty directories (this may have deleted the last file from a directory)
                DeleteEmptyDirectories(directoryInfo);
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "TrimZips failed with: {0}.", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Works depth-first, so a parent left empty by deleting its children is removed in the
        /// same pass. The starting directory itself is never deleted.
        /// </summary>
        private static void DeleteEmptyDirectories(DirectoryInfo directory)
        {
            foreach (var di in directory.EnumerateDirectories())
            {
                try
                {
                    DeleteEmptyDirectories(di);
                    // CurrentLogFileDir is kept even when empty. The comparison is an exact,
                    // ordinal string match on the full path.
                    if (!di.EnumerateFileSystemInfos().Any() && string.Equals(di.FullName, SystemFilePaths.CurrentLogFileDir, StringComparison.Ordinal) == false)
                    {
                        traceSource.TraceEvent(TraceEventType.Information, 0, "Deleting empty directory {0}", di.FullName);
                        di.Delete();
                        // It can take a while for directory to be deleted, so make sure we won't try to recreate it before it's gone.
                        int tries = 5;
                        // Polls at most 5 times, 10 ms apart, so the wait lasts about 50 ms at
                        // most.
                        while (di.Exists && tries-- > 0)
                        {
                            di.Refresh();
                            Thread.Sleep(10);
                        }
                    }
                }
                catch (Exception e)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Could not delete directory {0} with: {1}", di.FullName, e);
                }
            }
        }

        /// <summary>
        /// start_time actually holds the deadline. With a 5000 ms timeout, the file is re-probed
        /// every 100 ms for about 5 s, and the result of the last probe is returned.
        /// </summary>
        private static bool WaitForFileNotInUse(string path, int timeoutMilliseconds)
        {
            // try until timeout elapsed
            var start_time = Environment.TickCount + timeoutMilliseconds;
            bool used;
            while ((used = IsFileInUse(path)) && (Environment.TickCount < start_time))
            {
                Thread.Sleep(100);
            }
            return !used;
        }

        /// <summary>
        /// Opening with FileShare.None fails with an IOException while any other handle is open. A
        /// missing file reports as not in use. Other exceptions, such as access denied, reach the
        /// caller.
        /// </summary>
        private static bool IsFileInUse(string path)
        {
            if (File.Exists(path) == false)
            {
                return false;
            }

            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                }
            }
            catch (IOException)
            {
                return true;
            }

            return false;
        }
    }
}
