using System;
using System.IO;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkConnectionManager;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.Platform;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Class to monitor for USB disks when added or removed, and to notify
    /// the user when the actually system state changes.
    /// </summary>
	internal class StreamConverterPaneEditor 
    {
        /// <summary>
        /// Set while the disk containing the current show is removed.
        /// </summary>
        private bool showDiskRemoved;

        /// <summary>
        /// The trace switch used for logging.
        /// </summary>
        private static readonly SeverityTraceSource traceSource = 
                new SeverityTraceSource("UsbDiskMon", SourceLevels.Information );

        /// <summary>
        /// Disk has been removed so warn the user if it contained the current show.
        /// </summary>
        /// <param name="drivePath">The path to the disk.</param>
        private void ExtractDrive( string drivePath )
        {
            // Get the drive UserName.
            string dirInfo = FileSystemFuncs.DiskMgr.GetDriveUserName( drivePath );

            StatusBar.SendMessage( new MsgEventArgs("Disk " + dirInfo + " has been removed", MsgAssignerArgs.StatusMessageDuration.ShowShort, Guid.Empty ));

            // StartsWith compares plain text, so the show counts as on this disk whenever its path
            // begins with the drive path string.
            if( Singleton<Project>.Instance.Server.State.ProjectPath.StartsWith( drivePath ) && !showDiskRemoved )
            {
                // The flag stops the warning repeating if the same disk is removed again before
                // the show disk comes back.
                showDiskRemoved = true;
                traceSource.TraceEvent( TraceEventType.Information, 0, "UsbDiskMon: The disk containing the current show has been removed." );
                StatusBar.SendMessage( new WarningMsgEventArgs("The disk containing the current show has been removed. The system will not attempt to load any show if the USB disk is missing during next boot.", MsgAssignerArgs.StatusMessageDuration.ShowShort, Guid.Empty ));
            }
        }

        /// <summary>
        /// Disk has been added.
        /// </summary>
        /// <param name="drivePath">The path to the disk.</param>
        private void ConnectDevice( string drivePath )
        {
            // Get the drive UserName.
            string dirInfo = FileSystemFuncs.DiskMgr.GetDriveUserName( drivePath );

            string message = "Disk " + dirInfo + " has been added";

            // The flag is cleared only when the returning disk holds the show path and the show
            // file is there again; any other disk leaves it set.
            if( showDiskRemoved
                && Singleton<Project>.Instance.Server.State.ProjectPath.StartsWith( drivePath )
                && File.Exists( Singleton<Project>.Instance.Server.State.ProjectPath ) )
            {
                showDiskRemoved = false;
            }

            // Every added disk is reported, whether or not it clears the removed state.
            StatusBar.SendMessage( new MsgEventArgs(message, MsgAssignerArgs.StatusMessageDuration.ShowShort, Guid.Empty ));
        }

        /// <summary>
        /// The ctor.
        /// </summary>
        public StreamConverterPaneEditor()
        {
            // Register to receive USB disk notifications.
            FileSystemFuncs.DiskMgr.DiskAddHandler += new DiskManager.DiskChangeHandler( ConnectDevice );
            // The handlers are never detached, so the disk manager keeps this instance alive and
            // an extra instance would report every change twice.
            FileSystemFuncs.DiskMgr.DiskRemHandler += new DiskManager.DiskChangeHandler( ExtractDrive );
        }
    }
}
