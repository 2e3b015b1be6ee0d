using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using TalbeVik.Platform;
using LifetimeManagement = PRIRORA.UtilsLib.LifetimeManagement;

namespace PRIRORA.TalbeVik.Platform.FileSystem
{
    /// <summary>
    /// Watches WMI volume change events and polls free space on a timer, raising DriveSpaceChanged
    /// when any ready drive moves by more than one megabyte.
    /// </summary>
    public class DiskManager : IDisposable
    {
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("DiskManager", SourceLevels.Information);
        public const long OneMegabyte = 1048576;
        public const long OneGigabyte = 1073741824;
        /// <summary>
        /// Two gigabytes are held back only on the system and user data drives; other drives report
        /// their full figures.
        /// </summary>
        private const long reserveStorage = OneGigabyte * 2;

        #region Event Handler Definitions

        private readonly WmiWatcher watcher;


        /// <summary>
        /// A method called when a disk is added
        /// </summary>
        /// <param name="diskName">The disk that was added.</param>
        public delegate void DiskChangeHandler(string diskName);

        private DiskChangeHandler diskAddHandler;

        /// <summary>
        /// A variable to hold a delegate to be called when a disk is added.
        /// </summary>
        public DiskChangeHandler DiskAddHandler
        {
            get { return diskAddHandler; }
            set { diskAddHandler = value; }
        }

        private DiskChangeHandler diskRemHandler;

        /// <summary>
        /// A variable to hold a delegate to be called when a disk is removed.
        /// </summary>
        public DiskChangeHandler DiskRemHandler
        {
            get { return diskRemHandler; }
            set { diskRemHandler = value; }
        }

        #endregion

        private readonly CurrentDrives diskConditions = new CurrentDrives();

        public string SystemDataDriveName => diskConditions.SystemDriveName;
        public string UserDataDriveName => diskConditions.DataDriveName;

        private readonly Dictionary<string, long> existingDriveCapacity = new Dictionary<string, long>();
        private readonly Timer checkTimer;
        private const int checkTimerDueTime = 5000;
        /// <summary>
        /// Never used: the timer is created with checkTimerDueTime for both its start delay and its
        /// period, so it fires every five seconds.
        /// </summary>
        private const int checkTimerPeriod = 1048576;

        private bool disposed;
        /// <summary>
        /// Raised from the timer thread or the WMI event thread, and only while
        /// driveSpaceUpdateLock is held, so handlers must not wait on another UpdateDriveSpace
        /// call.
        /// </summary>
        public EventHandler<DriveSpaceInfoValueEventArgs> DriveSpaceChanged;
        /// <summary>
        /// Skips a timer tick while the previous check is still running; UpdateDriveSpace also
        /// takes the lock, which keeps WMI-triggered updates apart from polling.
        /// </summary>
        private bool checkingSpace;

        public DiskManager()
        {
            LifetimeManagement.OnShutDown += OnShutDown;
            // Both calls run before the watcher and timer start, so the drive label lookups are
            // ready before the first event or check.
            diskConditions.InitialiseSystemDrives();
            diskConditions.RefreshDrives();
            // Hook WMI device change events..
            watcher = new WmiWatcher("SELECT * FROM Win32_VolumeChangeEvent", OnDeviceChangedEvent, logger);

            // The first check runs five seconds after construction and then every five seconds;
            // because existingDriveCapacity starts empty, that first check only records a baseline
            // and raises nothing.
            checkTimer = new Timer(CheckerThread, null, checkTimerDueTime, checkTimerDueTime);
        }

        private readonly object driveSpaceUpdateLock = new object();

        private enum DiagTag
        {
            diskID = 1,
            diskSize,
            FreeSpace,
            freeToken
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // Only the watcher is disposed; the timer keeps its callback running after Dispose.
            if (disposing && watcher != null)
            {
                watcher.Dispose();
            }
            disposed = true;
        }

        #endregion

        #region Diags

        public List<DriveItem> GetAvailableDrives()
        {
            return diskConditions.GetAvailableDrives().Select(d => new DriveItem(d.SystemDriveInfo) { UserName = d.UserName }).ToList();
        }

        #endregion

        #region Cross-Platform Mapping Methods

        /// <summary>
        /// Translates a Windows path to the corresponding user label.
        /// </summary>
        /// <param name="windowsPath">Complete windows path</param>
        /// <returns>Path with drive letter replaced by user label</returns> 
        public string GetUserPath(string windowsPath)
        {
            // A path needs more than two characters to go past the drive letter and colon, so "C:"
            // alone yields "?", while "C:\data" becomes the label followed by "\data".
            if (windowsPath.Length > 2) // >2: We need to chop off Drive Letter & ":"
            {
                return diskConditions.GetDriveUserName(windowsPath) + windowsPath.Substring(2);
            }
            return "?";
        }

        /// <summary>
        /// Get the corresponding user label from the given Windows path/drive.
        /// </summary>
        /// <param name="windowsDriveName">A windows path or drive string</param>
        /// <returns>Root directory with drive letter replaced by user letter.</returns>
        public string GetDriveUserName(string windowsDriveName)
        {
            return diskConditions.GetDriveUserName(windowsDriveName);
        }

        #endregion

        /// <summary>
        /// Determines how much storage space is available disk (as represented by the root directory specified).
        /// </summary>
        /// <param name="diskRoot">The root of disk, for which the available space is to be determined.</param>
        /// Note that, to determine the available space of a volume, you must have "query" access to the volume 
        /// it hosts3
        /// <returns>The available space in bytes.</returns>
        public long GetAvailableSpace(string diskRoot)
        {
            long rtnValue = 0;
            DriveInfo diskDriveInfo = CloneReference(diskRoot);
            if (diskDriveInfo != null && diskDriveInfo.IsReady)
            {
                rtnValue = diskDriveInfo.AvailableFreeSpace;
                // The drive name includes the trailing separator, such as "C:\", so the comparison
                // depends on the drive name properties using that same form.
                if ((diskDriveInfo.Name == SystemDataDriveName)
                    || (diskDriveInfo.Name == UserDataDriveName))
                {
                   // With 1.5 GB free on a reserved drive, the result would be -0.5 GB, so it is
                   // clamped to zero.
                   rtnValue -= reserveStorage;
                    if (rtnValue < 0)
                    {
                        rtnValue = 0;
                    }
                }
            }
            return rtnValue;
        }

        /// <summary>
        /// Determines the total size in bytes of a physical storage disk (as represented by the current root directory).
        /// </summary>
        /// <param name="diskRoot">The root of disk, for which the total size is to be determined.</param>
        /// Note that, to determine the available space of a volume, you must have "query" access to the volume 
        /// it hosts3
        /// <returns>The size of disk in bytes.</returns>
        public long GetTotalDiskSize(string diskRoot)
        {
            long rtnValue = 0;
            DriveInfo diskDriveInfo = CloneReference(diskRoot);
            if (diskDriveInfo != null && diskDriveInfo.IsReady)
            {
                rtnValue = diskDriveInfo.TotalSize;
                if ((diskDriveInfo.Name == SystemDataDriveName)
                    || (diskDriveInfo.Name == UserDataDriveName))
                {
                    // This value is not clamped, so a reserved drive smaller than two gigabytes
                    // reports a negative total size.
                    rtnValue -= reserveStorage;
                }
            }
            return rtnValue;
        }


        /// <summary>
        /// Returns a string list of all drives.
        /// </summary>
        /// <returns>List of strings detailing the names, types and readiness of drives.</returns>
        public List<string> DiagGetAllDriveNames()
        {
            return DriveInfo.GetDrives().Select(d => d.Name + ": " + d.DriveType + (d.IsReady ? " (Ready)" : " (Not ready)")).ToList();
        }

        /// <summary>
        /// When update is true, every ready drive is reported even if its space did not change;
        /// otherwise a report is sent only when some drive moved by more than one megabyte since
        /// the last call.
        /// </summary>
        public void UpdateDriveSpace(bool update)
        {
            try
            {
                lock (driveSpaceUpdateLock)
                {
                    // Check for a change bigger than one MByte
                    DriveInfo[] d = DriveInfo.GetDrives();
                    List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo> dsi = new List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo>();
                    foreach (DriveInfo di in d)
                    {
                        // Drives that were not seen last time, or are not ready now, cannot
                        // trigger a change on their own; a newly inserted drive is reported
                        // through the update flag from the device event instead.
                        if (existingDriveCapacity.ContainsKey(di.Name) && di.IsReady)
                        {
                            // For example, a drive that went from 500 MB free to 498 MB gives a
                            // delta of 2 MB, which is above the threshold; a change of exactly
                            // 1,048,576 bytes is not.
                            long deltaBytes = Math.Abs(existingDriveCapacity[di.Name] - di.AvailableFreeSpace);
                            if (deltaBytes > OneMegabyte)
                            {
                                logger.TraceEvent(TraceEventType.Verbose, 0, "Disk {0} space changed by {1} bytes",
                                                                                         di.Name, deltaBytes);
                                update = true;
                            }
                        }
                    }

                    // Update the existingDriveCapacity and build a structure to reflect this change
                    existingDriveCapacity.Clear();
                    // The baseline is rebuilt from ready drives only, so a removed or not-ready
                    // drive drops out and its later return does not count as a change.
                    foreach (DriveInfo di in d)
                    {
                        if (di.IsReady)
                        {
                            existingDriveCapacity.Add(di.Name, di.AvailableFreeSpace);
                            if (update)
                            {
                                // Once any single drive passes the threshold, the report covers
                                // all ready drives, and the space figures it carries have the
                                // reserve applied.
                                dsi.Add(new DriveSpaceInfoValueEventArgs.DriveSpaceInfo()
                                {
                                    DriveName = di.Name,
                                    DriveCapacity = GetTotalDiskSize(di.Name),
                                    DriveAvailableSpace = GetAvailableSpace(di.Name),
                                });
                            }
                        }
                    }
                    if (dsi.Any())
                    {
                        ExtractLine(dsi);
                    }
                }
            }
            catch (Exception e)
            {
                logger.TraceEvent(TraceEventType.Error, 0, "UpdateDriveSpace: Exception {0}", e);
            }
        }

        private DriveInfo CloneReference(string remoteRoot)
        {
            DriveInfo rtnValue = null;
            if (remoteRoot != null)
            {
                // Upper-casing lets "c:\x" match the drive named "C:\". A null path returns null,
                // while a relative or invalid path depends on Path.GetPathRoot.
                string windowsDrive = Path.GetPathRoot(remoteRoot).ToUpper();
                rtnValue = DriveInfo.GetDrives().FirstOrDefault(d => d.Name == windowsDrive);
                if (rtnValue == null)
                {
                    logger.TraceEvent(TraceEventType.Error, 0, "GetDriveInfoFromPath: Could not get the drive root from " + remoteRoot);
                }
            }
            return rtnValue;
        }


        private void OnDeviceChangedEvent(object sender, EventArrivedEventArgs e)
        {
            logger.TraceEvent(TraceEventType.Verbose, 0, "DiskEventArrivedHandler: event {0}", e.NewEvent.GetText(TextFormat.Mof));
            try
            {
                // Win32_VolumeChangeEvent supplies EventType as a 16-bit value: 2 is an arrival, 3
                // is a removal, and other values only refresh the state and space.
                ushort driveEvent = (ushort)e.NewEvent["EventType"];
                string diskName = (string)e.NewEvent["DriveName"];

                // The drive state is refreshed before the handlers run, so a handler looking up
                // labels sees the new drive set.
                diskConditions.RefreshDrives();    // A change of drives
                if (driveEvent == 2) // Drive insert event.
                {
                    logger.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was inserted", diskName);
                    // Call the handler
                    diskAddHandler?.Invoke(diskName);
                }
                else if (driveEvent == 3) // Drive remove event.
                {
                    logger.TraceEvent(TraceEventType.Information, 0, "DiskManager: Drive {0} was removed", diskName);
                    // Call the handler
                    diskRemHandler?.Invoke(diskName);
                }
                // Forcing an update sends a full space report after every volume event, including
                // removals, because a lost drive never passes the one-megabyte test.
                UpdateDriveSpace(true);
            }
            catch (Exception ex)
            {
                logger.TraceEvent(TraceEventType.Error, 0, "DiskManager.EventArrived: Exception : " + ex);
            }
        }

        #region Change Notifications

        // Check for changes in disk space - send a notification if there is a change.
        private void CheckerThread(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DiskSpaceChecker");

                if (checkingSpace == false)
                {
                    checkingSpace = true;
                    UpdateDriveSpace(false);
                    checkingSpace = false;
                }
            }
            catch (Exception e)
            {
                logger.TraceEvent(TraceEventType.Error, 0, "CheckerThread: Exception {0}", e);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ExtractLine(List<DriveSpaceInfoValueEventArgs.DriveSpaceInfo> dsi)
        {
            DriveSpaceChanged?.Invoke(this, new DriveSpaceInfoValueEventArgs(dsi));
        }


        private void OnShutDown(object sender, EventArgs e)
        {
            logger.TraceEvent(TraceEventType.Verbose, 0, "OnShutDown: Disposal taking place.");
            Dispose();
        }

        #endregion
    }
}
