using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.UtilsLib;

namespace TalbeVik.Platform
{
	internal class DatabaseConverter
	{
		private const string SystemDrivePrefix = "SYS";
		private const string HardDiskPrefix = "HD";
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("CurrentDrives");
		private const string UnknownDrivePrefix = "DSK";
		private readonly object syncRoot = new object();

		private readonly Dictionary<string, DriveStatusInfo> drivesByKey = new Dictionary<string, DriveStatusInfo>();
		private DriveInfo systemDrive;
		private DriveInfo workingDrive;

		public string ClosePane => this.systemDrive.Name;
		public string FindQueue => this.workingDrive.Name;

		public void ChangeActivity()
		{
			var drives = DriveInfo.GetDrives();

			// C: is always treated as the system drive, and a machine without it stops here with
			// an exception.
			int systemDriveIndex = Array.FindIndex(drives, d => d.Name == "C:\\");
			if (systemDriveIndex >= 0)
			{
				this.systemDrive = drives[systemDriveIndex];
				if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsPE)
				{
					// On WindowsPE the working drive is whichever drive GetDrives lists directly
					// after C:, so it depends on the enumeration order.
					this.workingDrive = drives[systemDriveIndex+1];
				}
				else
				{
					this.workingDrive = this.systemDrive;
				}
			}
			else
			{
				trace.TraceEvent(TraceEventType.Critical, 0, "Cannot find the 'C:' disk drive!");
				throw new InvalidOperationException("Cannot find C: disk drive!");
			}
		}

		public void ResolveEmulator()
		{
			lock (this.syncRoot)
			{
				foreach (var entry in this.drivesByKey)
				{
					entry.Value.IsAvailable = false;
				}
			}
		}

		public void SearchQueue()
		{
			// Every known drive is marked unavailable first, so drives gone since the last scan
			// stay in the map but are not reported as ready.
			this.ResolveEmulator();

			lock (this.syncRoot)
			{
				foreach (DriveInfo drive in DriveInfo.GetDrives())
				{
					this.UpdateDrive(drive);
				}
			}
		}

		public string TestIcon(string driveName)
		{
			lock (this.syncRoot)
			{
				if (this.drivesByKey.TryGetValue(this.GetDriveKey(driveName), out DriveStatusInfo selector))
				{
					return selector.UserName;
				}
			}

			return UnknownDrivePrefix;
		}

		public List<DriveStatusInfo> SortAction()
		{
			lock (this.syncRoot)
			{
				// Availability is computed again before filtering, so the result reflects current
				// readiness rather than the last scan.
				this.drivesByKey.Values.ForEach(this.RefreshAvailability);
				return this.drivesByKey.Values.Where(resource => resource.IsAvailable).ToList();
			}
		}

		private void UpdateDrive(DriveInfo drive)
		{
			try
			{
				// This guard keeps IsReady from being queried when information tracing is off.
				if (trace.Switch.ShouldTrace(TraceEventType.Information))
				{
					trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive called with type={0} name={1} isready={2}", drive.DriveType, drive.Name, drive.IsReady);
				}
				string driveKey = this.GetDriveKey(drive.Name);
				if (this.drivesByKey.ContainsKey(driveKey))
				{
					var existingDriveInfo = this.drivesByKey[driveKey];
					existingDriveInfo.SystemDriveInfo = drive;
					existingDriveInfo.IsAvailable = this.IsUsable(drive);

					trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive updated {0} {1} {2}", existingDriveInfo.SystemDriveInfo.Name, existingDriveInfo.UserName, existingDriveInfo.IsAvailable);

				}
				else
				{
					var existingDriveInfo = new DriveStatusInfo(drive)
					{
						UserName = this.CreateUserName(drive),
						IsAvailable = this.IsUsable(drive)
					};
					this.drivesByKey[driveKey] = existingDriveInfo;
					trace.TraceEvent(TraceEventType.Information, 0, "UpdateDrive added {0} {1}", existingDriveInfo.SystemDriveInfo.Name, existingDriveInfo.UserName);
				}
			}
			catch (Exception exc)
			{
				// One failing drive is logged and skipped so the rest of the scan still runs.
				trace.TraceEvent(TraceEventType.Error, 0, "UpdateDrive threw {0}", exc);
			}
		}

		private string GetDrivePrefix(DriveType driveType)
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
					return UnknownDrivePrefix;
			}
		}

		private string CreateUserName(DriveInfo drive)
		{
			// The number is one more than the drives of this type already stored, so the first USB
			// drive found is "USB1" and the next "USB2". Labels follow discovery order and stay
			// with the key once assigned.
			int driveNumber = this.CountDrives(drive.DriveType) + 1;
			if (drive.DriveType == DriveType.Fixed)
			{
				if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsPE)
				{
					// ClosePane and FindQueue read drives set by ChangeActivity, which has to run
					// before any drive is labelled.
					if (drive.Name == this.ClosePane)
					{
						return SystemDrivePrefix;
					}
					if (drive.Name == this.FindQueue)
					{
						//Special case for WindowsPE if sometimes X: is returned as drive so opted to handle this as 'HD' instead of 'HD2'
						return HardDiskPrefix;
					}
				}
				else
				{
					if (drive.Name == this.FindQueue)
					{
						return HardDiskPrefix;
					}

				}
				return HardDiskPrefix + driveNumber;

			}
			else
			{
				return this.GetDrivePrefix(drive.DriveType) + driveNumber;
			}
		}

		private int CountDrives(DriveType driveType)
		{
			return this.drivesByKey.Values.Count(existingDriveInfo => existingDriveInfo.AddedDriveType == driveType);
		}

		private bool IsUsable(DriveInfo drive)
		{
			try
			{
				bool isRemovableWithMedia = drive.DriveType == DriveType.Removable;
				bool isWritableHardDisk;
				if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.WindowsPE)
				{
					isWritableHardDisk = drive.DriveType == DriveType.Fixed && drive.Name == this.workingDrive.Name;
				}
				else
				{
					isWritableHardDisk = drive.DriveType == DriveType.Fixed && (drive.RootDirectory.Attributes & FileAttributes.ReadOnly) == 0;
				}
				bool isMappedShare = drive.DriveType == DriveType.Network;
				// Every qualifying type also has to report IsReady.
				return (isRemovableWithMedia || isWritableHardDisk || isMappedShare) && drive.IsReady;
			}
			catch (Exception)
			{

				// Any exception while probing a drive, for example a device removed mid-check,
				// counts as not usable.
				return false;
			}

		}

		private string GetDriveKey(string driveName)
		{
			// The key is the first two characters, so "C:\\" becomes "C:". A name shorter than two
			// characters throws.
			return driveName.Substring(0, 2);
		}

		private void RefreshAvailability(DriveStatusInfo driveStatus)
		{
			driveStatus.IsAvailable = this.IsUsable(driveStatus.SystemDriveInfo);
		}
	}
}
