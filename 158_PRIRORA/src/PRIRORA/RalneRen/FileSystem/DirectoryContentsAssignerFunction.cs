/*
 * Keeps displays supplied with the top-level entries of one directory, using a FileSystemWatcher
 * built in the constructor. The watcher stays idle until SetParentDirectoryPath gives it a path
 * and turns event raising on. After that, every change, creation, deletion, rename or watcher
 * error triggers a full re-enumeration, which is sent as a FileSystemEntryListValueEventArgs.
 * Input from displays is ignored, and Dispose releases the watcher.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.FileAssignerArgs.Display;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.RalneRen.FileSystem
{
    // Assigner function to watch for changes to the filesystem under a start path.
    // On each change the current directory contents are sent to the displays.
    public class DirectoryContentsAssignerFunction : DisableableAssignerFunction, IDisposable
    {
        /// <summary>
        /// Without LastWrite or Size, writing new content into an existing file raises no event, so
        /// only name, attribute and creation-time changes cause a refresh.
        /// </summary>
        private const NotifyFilters DEFAULT_NOTIFY_FILTER = NotifyFilters.FileName
                | NotifyFilters.DirectoryName
                | NotifyFilters.Attributes
                | NotifyFilters.CreationTime;

        public DirectoryContentsAssignerFunction(
            string name, AssignerRegularity regularity, int regular, int index,
            NotifyFilters? customNotifyFilters = null)
                : base(name, regularity, regular, index,
                        DisplayAs.FileSystemEntryList, new FileSystemEntryListValueEventArgs(),
                        InputValidity.DontCare, OutputValidity.DontCare, DisplayUnits.None, LedColourType.Singular)
        {
            // Initialize our FileSystemWatcher
            m_fileSystemWatcher = new FileSystemWatcher
            {
                IncludeSubdirectories = false,
                NotifyFilter = customNotifyFilters.HasValue ? customNotifyFilters.Value : DEFAULT_NOTIFY_FILTER,
            };
            // All four events share one handler because it ignores the event details and rescans
            // the whole directory.
            m_fileSystemWatcher.Changed += FileSystemWatcherOnUpdate;
            m_fileSystemWatcher.Created += FileSystemWatcherOnUpdate;
            m_fileSystemWatcher.Deleted += FileSystemWatcherOnUpdate;
            m_fileSystemWatcher.Renamed += FileSystemWatcherOnUpdate;
            // After a watcher error, events may have been lost, so the handler also rescans to
            // bring the displays back in step.
            m_fileSystemWatcher.Error += FileSystemWatcherOnError;
        }

        public void SetNameFilter(string nameFilterString)
        {
            m_fileSystemWatcher.Filter = nameFilterString;
        }

        public void SetParentDirectoryPath(string dirPath)
        {
            // The Path setter throws for a directory that does not exist. Event raising is enabled
            // only after the path is set, and nothing is sent here, so displays get their first
            // list on the first change.
            m_fileSystemWatcher.Path = dirPath;
            m_fileSystemWatcher.EnableRaisingEvents = true;
        }

        private void FileSystemWatcherOnError(object sender, ErrorEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Warning,
                0, $"FileSystemWatcherOnError: encountered a monitoring error: {e.GetException()}");
            UpdateAndSendFileDetails();
        }

        private void FileSystemWatcherOnUpdate(object sender, FileSystemEventArgs e)
        {
            UpdateAndSendFileDetails();
        }

        private static SeverityTraceSource s_trace =
                new SeverityTraceSource("DirectoryContentsAssignerFunction", SourceLevels.Warning);

        private void UpdateAndSendFileDetails()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateAndSendFileDetails Starting...");

            try
            {
                ThreadManager.AddAndSetDebugName("DirectoryContentsAssignerFunction.UpdateAndSendFileDetails");

                // Watcher events can arrive on several threads at once, so the lock ensures each
                // list is built and sent one after another.
                lock (m_fileDetails)
                {
                    List<FileSystemEntry> files = new List<FileSystemEntry>();
                    var dirInfo = new DirectoryInfo(m_fileSystemWatcher.Path);
                    // Only the top level is listed. The list holds every entry whatever the name
                    // filter, which only limits which changes trigger a rescan.
                    foreach (var item in dirInfo.EnumerateFileSystemInfos())
                    {
                        var fileSystemEntry = new FileSystemEntry(item.FullName, item.Attributes);
                        s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateAndSendFileDetails Adding " + fileSystemEntry.Path + " (" + (fileSystemEntry.IsDirectory ? "D" : "F") + ")");
                        files.Add(fileSystemEntry);
                    }
                    SendToDisplays(new FileSystemEntryListValueEventArgs(files));
                }
            }
            catch (Exception e)
            {
                // A failed enumeration, for example when the directory has been removed, sends
                // nothing, so displays keep the previous list.
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateAndSendFileDetails Exception : {0}", e);
            }
            finally
            {
                // Clears the debug name set at the start of the try block, even after an
                // exception.
                ThreadManager.ClearDebugName();
            }
        }

        protected override void Input(ValueEventArgs e)
        {
        }

        private readonly FileSystemWatcher m_fileSystemWatcher;
        /// <summary>
        /// Used only as the lock object for rescans.
        /// </summary>
        private readonly Object m_fileDetails = new Object();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // The only resource is the managed watcher, so nothing is released when called from a
            // finalizer.
            if (!disposing)
                return;

            m_fileSystemWatcher?.Dispose();
        }
    }
}
