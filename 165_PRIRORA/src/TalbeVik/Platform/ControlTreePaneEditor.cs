using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.Severity;

namespace TalbeVik.Platform
{
    internal class ControlTreePaneEditor
    {
        public ControlTreePaneEditor()
        {
        }
        private readonly Dictionary<string, DriveStatusInfo> drives = new Dictionary<string, DriveStatusInfo>();
        private readonly object syncLock = new object();
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("CurrentDrives");

        public string RegisterAddin
        {
            get { return systemDrive.Name; }
        }

        public string ViewMemory
        {
            get { return mainDrive.Name; }
        }

        private DriveInfo systemDrive;
        private DriveInfo mainDrive;

        /// <summary>
        /// Must run before any scan: labels and usability read systemDrive and mainDrive, which
        /// stay null until this succeeds.
        /// </summary>
        public void FindAspect()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();

            int cIndex =
                Array.FindIndex(
                    allDrives,
                    drive =>
                    {
                        return drive.Name == "C:\\";
                    }
                    );

            if (cIndex >= 0)
            {
                systemDrive = allDrives[cIndex];

                // Don't use C: in Playback, use the next index
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Playback)
                {
                    // In Playback the main drive is whichever drive DriveInfo.GetDrives lists
                    // right after C:, so it depends on enumeration order; if C: is the last entry
                    // this index is out of range and throws.
                    mainDrive = allDrives[cIndex + 1];
                }
                else
                {
                    mainDrive = systemDrive;
                }
            }
            else
            {
                // There is no fallback without C:, so startup stops here.
                trace.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
                throw new InvalidOperationException( "Cannot find C: disk drive!" );
            }
        }

        /// <summary>
        /// Clear the connected states on all drives
        /// </summary>
        public void ExitTemplate()
        {
            lock (syncLock)
            {
                foreach (KeyValuePair<string, DriveStatusInfo> pair in drives)
                {
                    pair.Value.IsAvailable = false;
                }
            }
        }

        public void UnregisterConfig()
        {
            // Every known drive is marked unavailable first, so drives that disappeared stay
            // listed but unavailable after the rescan.
            ExitTemplate();

            lock (syncLock)
            {
                // tests des lecteurs
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    UpdateDrive(drive);
                }
            }
        }

        public string ListEmulator(string driveName)
        {
            lock (syncLock)
            {
                DriveStatusInfo item;
                if (drives.TryGetValue(GetDriveKey(driveName), out item))
                {
                    return item.UserName;
                }
            }

            // Drives that were never scanned get the generic label.
            return "DSK";
        }

        public List<DriveStatusInfo> AttachToolbox()
        {
            lock (syncLock)
            {
                // Availability is rechecked on every call because drives can be ejected or
                // disconnected between scans.
                drives.Values.ForEach(RefreshAvailability);
                return drives.Values.Where(info => info.IsAvailable).ToList();
            }
        }

        private void UpdateDrive(DriveInfo drive)
        {
            try
            {
                if (trace.Switch.ShouldTrace(TraceEventType.Information))
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", drive.DriveType, drive.Name, drive.IsReady);
                }

                var driveKey = GetDriveKey(drive.Name);

                if (drives.ContainsKey(driveKey))
                {
                    drives[driveKey].SystemDriveInfo = drive;
                    drives[driveKey].IsAvailable = IsDriveUsable(drive);

                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", drives[driveKey].SystemDriveInfo.Name, drives[driveKey].UserName, drives[driveKey].IsAvailable);
                }
                else
                {
                    var newDriveStatusInfo = new DriveStatusInfo(drive);

                    newDriveStatusInfo.UserName = GenerateUserName(drive);
                    newDriveStatusInfo.IsAvailable = IsDriveUsable(drive);
                    drives[driveKey] = newDriveStatusInfo;

                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive added {0} {1}", newDriveStatusInfo.SystemDriveInfo.Name, newDriveStatusInfo.UserName);
                }
            }
            catch (Exception ex)
            {
                // A drive that fails to update is logged and skipped so one bad drive does not
                // stop the scan of the rest.
                trace.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        private string GetDriveTypePrefix(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                    return "HD";

                case DriveType.Network:
                    return "NET";

                case DriveType.Removable:
                    return "USB";

                case DriveType.CDRom:
                    return "CD";
            }
            return "DSK";
        }

        private string GenerateUserName(DriveInfo drive)
        {
            // The number counts drives of this type already in the dictionary, so labels depend on
            // discovery order: the third removable drive seen becomes "USB3" even if earlier ones
            // are gone. Labels are assigned once and kept when a drive is updated.
            var count = CountDrivesOfType(drive.DriveType) + 1;

            if (drive.DriveType == DriveType.Fixed)
            {
                // Dans un cas particulier on utilise SYS pour le lecteur système
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Playback && drive.Name == RegisterAddin)
                {
                    // The Playback system disk is labelled SYS because it is not the main storage
                    // drive.
                    return "SYS";
                }

                // Pour le lecteur système on n'affiche pas le numéro
                if (drive.Name == ViewMemory)
                {
                    // The main drive gets a bare "HD" with no number.
                    return "HD";
                }

                return "HD" + count;
            }

            return GetDriveTypePrefix(drive.DriveType) + count;
        }

        private int CountDrivesOfType(DriveType driveType)
        {
            return drives.Values.Count(item => item.AddedDriveType == driveType);
        }

        private bool IsDriveUsable(DriveInfo drive)
        {
            try
            {
                var isRemovable = drive.DriveType == DriveType.Removable;
                var isUsableFixed = false;

                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Playback)
                {
                    // In Playback only the main drive counts as a usable fixed disk; elsewhere any
                    // fixed disk whose root is not read-only counts.
                    isUsableFixed = drive.DriveType == DriveType.Fixed && drive.Name == mainDrive.Name;
                }
                else
                {
                    isUsableFixed = drive.DriveType == DriveType.Fixed && (drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
                }

                var isNetwork = drive.DriveType == DriveType.Network;
                // IsReady is checked last, but reading RootDirectory above can already throw on a
                // drive that is not ready, which the catch turns into false.
                return (isRemovable || isUsableFixed || isNetwork) && drive.IsReady;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string GetDriveKey(string driveName)
        {
            // The key is the first two characters, so "D:\\" and "D:" map to the same entry; a
            // name shorter than two characters throws ArgumentOutOfRangeException.
            return driveName.Substring(0, 2);
        }

        private void RefreshAvailability(DriveStatusInfo info)
        {
            info.IsAvailable = IsDriveUsable(info.SystemDriveInfo);
        }
    }
}
