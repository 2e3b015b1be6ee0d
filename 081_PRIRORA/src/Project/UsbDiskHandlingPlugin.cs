/*
 * Subscribes to the disk manager's add and remove events at construction and posts a status bar
 * message for each event. It tracks whether the removed disk held the current project path. The
 * flag is set on the first removal of that drive and blocks repeated warnings. It is cleared only
 * when a disk is added whose letter prefixes the project path and the project file exists again.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace Project
{
    internal class UsbDiskHandlingPlugin
    {
        private bool _fileIsRemovedFromFileSystem;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(@"UsbDiskMon", SourceLevels.Information);

        public UsbDiskHandlingPlugin()
        {
            DiskManager manager = FileSystemFuncs.DiskMgr;
            manager.DiskAddHandler += ProcessDiskAdded;
            manager.DiskRemHandler += ProcessDiskRemoved;
        }

        // Called when USB disk attached.
        private void ProcessDiskAdded(string driveLetter)
        {
            string driveName = FileSystemFuncs.DiskMgr.GetDriveUserName(driveLetter);
            string message = @"Disk " + driveName + @" has been added";
            // Clears the flag only when the re-added drive holds the project path and the project
            // file is found again. Any other disk leaves it set.
            if (_fileIsRemovedFromFileSystem && Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPath.StartsWith(driveLetter) && File.Exists(Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPath))
            {
                _fileIsRemovedFromFileSystem = false;
            }
            StatusBar.SendMessage(new MsgEventArgs(message));
        }

        // Called when USB disk removed.
        private void ProcessDiskRemoved(string driveLetter)
        {
            string driveName = FileSystemFuncs.DiskMgr.GetDriveUserName(driveLetter);
            StatusBar.SendMessage(new MsgEventArgs(@"Disk " + driveName + @" has been removed"));
            // Returns unless the path starts with this drive letter and no warning has been sent
            // yet, so the warning appears once until the flag is cleared.
            if (!Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPath.StartsWith(driveLetter) || _fileIsRemovedFromFileSystem)
            {
                return;
            }
            _fileIsRemovedFromFileSystem = true;

            TraceSource.TraceEvent(TraceEventType.Information, 0, @"UsbDiskMon: The disk containing the current show has been removed.");
            StatusBar.SendMessage(new WarningMsgEventArgs(@"The disk containing the current show has been removed. The system will not attempt to load any show if the USB disk is missing during next boot."));

        }
    }



    internal enum DefaultPathKind
    {
        DefaultDatabasePath,
        DefaultServerPath
    }
}
