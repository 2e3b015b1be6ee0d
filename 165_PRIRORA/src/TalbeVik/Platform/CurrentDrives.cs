/*
 * Keeps a table of the machine's drives, keyed by the first two characters of each drive's name,
 * that gives each drive a short user-facing name (such as SYS, HD, HD2, USB1, NET1 or CD1) and an
 * availability flag. InitialiseSystemDrives must run first, because naming and availability read
 * the system and data drives it records. RefreshDrives marks every known entry unavailable and
 * then adds or updates each drive the OS reports, so entries are never removed and a returning
 * drive keeps its name. Every read and write of the table happens under drivesLock.
 */
namespace TalbeVik.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using PRIRORA.TalbeVik.Platform.FileSystem;
    using PRIRORA.TalbeVik;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

    internal class CurrentDrives
    {
        private const string SystemDriveUserName = "SYS";
        private const string HardDiskPrefix = "HD";
        private const string DefaultDiskName = "DSK";

        /// <summary>
        /// Keyed by GetDriveKey, so "D:\\" is stored as "D:". Values are changed in place by
        /// refreshes and are the same objects that GetAvailableDrives returns in its lists.
        /// </summary>
        private readonly Dictionary<string, DriveStatusInfo> drives = new Dictionary<string, DriveStatusInfo>();
        private readonly object drivesLock = new object();

        /// <summary>
        /// Set only by InitialiseSystemDrives; SystemDriveName and DataDriveName dereference these
        /// fields, so both need that call first.
        /// </summary>
        private DriveInfo systemDrive;
        private DriveInfo dataDrive;

        public string SystemDriveName
        {
            get
            {
                return systemDrive.Name;
            }
        }

        public string DataDriveName
        {
            get
            {
                return dataDrive.Name;
            }
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("CurrentDrives");

        public void InitialiseSystemDrives()
        {
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            // Matches the exact name "C:\\"; under Mono, whose drives carry the names of their mount points (and which maps
            // "C:\\" paths to the root), the root file system "/".
            string systemDriveName = Type.GetType("Mono.Runtime") == null ? "C:\\" : "/";
            int index = Array.FindIndex(allDrives, (drive) => drive.Name == systemDriveName);
            if (index >= 0)
            {
                systemDrive = allDrives[index];

                // On Windows Embedded the data drive is the next entry after the system drive in
                // GetDrives order; elsewhere both fields point to the same drive.
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsEmbedded)
                {
                    dataDrive = allDrives[index + 1];
                }
                else
                {
                    dataDrive = systemDrive;
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
                throw new InvalidOperationException("Cannot find C: disk drive!");
            }
        }

        public void MarkAllUnavailable()
        {
            lock (drivesLock)
            {
                foreach (KeyValuePair<string, DriveStatusInfo> keyValuePair in drives)
                {
                    keyValuePair.Value.IsAvailable = false;
                }
            }
        }

        /// <summary>
        /// Drives the OS no longer reports stay in the table with IsAvailable false.
        /// </summary>
        public void RefreshDrives()
        {
            MarkAllUnavailable();
            lock (drivesLock)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    UpdateDrive(drive);
                }
            }
        }

        /// <summary>
        /// Accepts any path on a drive, since only its first two characters are used, so
        /// "E:\\logs\\a.txt" looks up "E:". Drives not in the table get DSK, and a path shorter
        /// than two characters makes GetDriveKey throw.
        /// </summary>
        public string GetDriveUserName(string path)
        {
            lock (drivesLock)
            {
                DriveStatusInfo driveStatusInfo;
               
                if (drives.TryGetValue(GetDriveKey(path), out driveStatusInfo))
                {
                    return driveStatusInfo.UserName;
                }
            }
            return DefaultDiskName;
        }

        /// <summary>
        /// Re-evaluates the availability of every known drive under the lock and returns a new list
        /// of the available ones; drives attached since the last RefreshDrives are not included.
        /// </summary>
        public List<DriveStatusInfo> GetAvailableDrives()
        {
            lock (drivesLock)
            {
                drives.Values.ForEach(RefreshAvailability);
                return drives.Values.Where(drive => drive.IsAvailable).ToList();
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
                string text = GetDriveKey(drive.Name);
                // An existing entry keeps its UserName and only receives the new DriveInfo and
                // availability, which keeps names stable across refreshes.
                if (drives.ContainsKey(text))
                {
                    drives[text].SystemDriveInfo = drive;
                    drives[text].IsAvailable = IsDriveAvailable(drive);
                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", drives[text].SystemDriveInfo.Name, drives[text].UserName, drives[text].IsAvailable);
                }
                else
                {
                    var driveStatusInfo = new DriveStatusInfo(drive);
                    // The name is chosen before the entry is inserted, so CountDrivesOfType does
                    // not count the new drive itself.
                    driveStatusInfo.UserName = CreateUserName(drive);
                    driveStatusInfo.IsAvailable = IsDriveAvailable(drive);
                    drives[text] = driveStatusInfo;
                    trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive added {0} {1}", driveStatusInfo.SystemDriveInfo.Name, driveStatusInfo.UserName);
                }
            }
            catch (Exception ex)
            {
                // Swallowed after tracing, so one failing drive does not stop the RefreshDrives
                // loop.
                trace.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", ex);
            }
        }

        /// <summary>
        /// Any drive type other than the four listed maps to DSK.
        /// </summary>
        private string GetDriveTypePrefix(DriveType driveType)
        {
            switch (driveType)
            {
                case DriveType.Fixed:
                    return HardDiskPrefix;
                case DriveType.Network:
                    return "NET";
                case DriveType.Removable:
                    return "USB";
                case DriveType.CDRom:
                    return "CD";
                default:
                    return DefaultDiskName;
            }
        }

        /// <summary>
        /// Numbers a drive one past the count of known entries with the same AddedDriveType, and
        /// since entries are never removed, numbers are never reused. Example on a
        /// non-Windows-Embedded machine, if C:\\ is recorded as Fixed: C:\\ is the data drive and
        /// gets HD, a second fixed drive gets HD2, and the first two removable drives get USB1 and
        /// USB2. On Windows Embedded the system drive gets SYS and the data drive HD.
        /// </summary>
        private string CreateUserName(DriveInfo drive)
        {
            int num = CountDrivesOfType(drive.DriveType) + 1;
            if (drive.DriveType == DriveType.Fixed)
            {
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsEmbedded && drive.Name == this.SystemDriveName)
                {
                    return SystemDriveUserName;
                }
                if (!(drive.Name == this.DataDriveName))
                {
                    return HardDiskPrefix + num.ToString();
                }
                return HardDiskPrefix;
            }
            // Non-fixed types take their prefix from GetDriveTypePrefix, so the first network
            // drive becomes NET1.
            string userName = GetDriveTypePrefix(drive.DriveType) + num.ToString();
            return userName;
        }

        private int CountDrivesOfType(DriveType driveType)
        {
            return drives.Values.Count(delegate (DriveStatusInfo driveStatusInfo)
            {
                DriveType addedDriveType = driveStatusInfo.AddedDriveType;
                return addedDriveType == driveType;
            });
        }

        /// <summary>
        /// A drive is available only when it is ready and is removable, network, or a qualifying
        /// fixed drive. On Windows Embedded only the data drive qualifies among fixed drives;
        /// elsewhere any fixed drive whose root directory is not read-only qualifies. CD-ROM and
        /// other types are never available, and any exception during the check yields false.
        /// </summary>
        private bool IsDriveAvailable(DriveInfo drive)
        {
            try
            {
                bool flag = drive.DriveType == DriveType.Removable;
                bool flag2;
                if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsEmbedded)
                {
                    flag2 = (drive.DriveType == DriveType.Fixed && drive.Name == dataDrive.Name);
                }
                else
                {
                    flag2 = (drive.DriveType == DriveType.Fixed && (drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0);
                }
                bool flag3 = drive.DriveType == DriveType.Network;
                return (flag || flag2 || flag3) && drive.IsReady;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Example: "C:\\" gives "C:". Substring throws for input shorter than two characters.
        /// </summary>
        private string GetDriveKey(string path)
        {
            return path.Substring(0, 2);
        }

        private void RefreshAvailability(DriveStatusInfo driveStatusInfo)
        {
            driveStatusInfo.IsAvailable = IsDriveAvailable(driveStatusInfo.SystemDriveInfo);
        }

    }

}
