using System;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using BackupDataAssignerFunction = RalneRen.Platform.BackupDataAssignerFunction;
using Cmd = PRIRORA.CmdInterp.Cmd;
using CmdLevel = PRIRORA.CmdInterp.CmdLevel;
using ExeUtil = PRIRORA.UtilsLib.ProcessUtil;
using HostNameUtils = PRIRORA.NetworkUtils.Platform.HostNameUtils;
using Interp = PRIRORA.CmdInterp.Interp;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using SeverityTraceSource = PRIRORA.Severity.SeverityTraceSource;
using Singleton = PRIRORA.UtilsLib.Singleton<PRIRORA.RalneRen.Platform.Backup.DataTransferFunctions>;
using PriroraPath = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.RalneRen.Platform.Backup
{
	public class DataTransferFunctions : Singleton
	{
		private const string ProductDataDirName = "ApplicationData";

		private const string SerialNumberFileName = "SerialNumber.txt";

		private static BackupDataAssignerFunction _backupAssigner;

		/// <summary>
		/// Copies all data on the console necessary to restore from CD.  This API is used by the Backup Data function.
		/// </summary>
		/// <param name="destDirName">The data is copied to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="stackDumper">An optional stack dumper, for diagnosing sporadic deadlocks</param>
		internal static void PerformBackup(string destDirName, IReportsDataTransferProgress progressReporter = null,
			IPerformsStackDumps stackDumper = null)
		{
			// Each stage below catches and logs its own failures, so a failed stage does not stop
			// later ones; the outer catch only sees failures outside them.
			_trace.TraceEvent(TraceEventType.Information, 0, "Backing up data to " + destDirName);

			if (stackDumper != null && stackDumper.StackDumpIsRequired())
				stackDumper.PerformStackDump();

			object progressReporterHandle = null;
			try
			{
				progressReporterHandle = progressReporter?.ObtainProgressReporter("Beginning backup");

				Directory.CreateDirectory(destDirName);
				// The fractions split the bar: application data runs 0.1 to 0.7 and logs 0.7 to
				// 0.9; the small files after them all report 1.0.
				BackupApplicationData(destDirName, progressReporter, progressReporterHandle, 0.1f,
					0.7f); // application data is 60% of the job
				BackupLogs(destDirName, progressReporter, progressReporterHandle, 0.7f,
					0.9f); // logs are 20% of the job

				// The serial number and product file are read from fixed console paths, so they
				// are copied only when running on a console.
				if (ProcessUtil.IsOnAConsole)
					BackupHardwareData(destDirName, progressReporter, progressReporterHandle, 1.0f, 1.0f);
				
				WriteSoftwareVersionFile(destDirName, progressReporter, progressReporterHandle, 1.0f, 1.0f);
				WriteMachineNameFile(destDirName, progressReporter, progressReporterHandle, 1.0f, 1.0f);
				
				if (ProcessUtil.IsOnAConsole)
					CopyProductFile(destDirName, progressReporter, progressReporterHandle, 1.0f, 1.0f);

				progressReporter?.ReleaseProgressReporter(progressReporterHandle);
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"BackupData failed with {ex}");
				// Release only a handle actually obtained; a throw inside ObtainProgressReporter
				// leaves it null.
				if (progressReporterHandle != null)
					progressReporter.ReleaseProgressReporter(progressReporterHandle);
				progressReporter?.ReportStatus("Failed to back up all data");
			}
		}

		/// <summary>
		/// Verifies whether directory contains valid backup data
		/// </summary>
		/// <param name="dataDirName">The directory to check</param>
		/// <returns>True if the directory contains data sufficient for restoring the console, false otherwise</returns>
		internal static bool PerformVerify(string dataDirName)
		{
			_trace.TraceEvent(TraceEventType.Information, 0, "Verifying restore data in " + dataDirName);

			// Only requires some subdirectory path containing "ApplicationData"; it does not check
			// that the directory holds any files.
			if (!Directory.EnumerateDirectories(dataDirName).Any(d => d.Contains(ProductDataDirName)))
			{
				_trace.TraceEvent(TraceEventType.Warning, 0,
					"Restore data in " + dataDirName + " is invalid: no ApplicationData directory");
				return false;
			}
			// A missing serial number file is logged as a warning but does not make the backup
			// invalid.
			if (!File.Exists(Path.Combine(dataDirName, SerialNumberFileName)))
			{
				_trace.TraceEvent(TraceEventType.Warning, 0,
					"Restore data in " + dataDirName + " is missing the SerialNumber.txt file");
			}
			_trace.TraceEvent(TraceEventType.Information, 0, "Restore data in " + dataDirName + " is valid");
			return true;
		}

		/// <summary>
		/// Copies application data on the console.
		/// </summary>
		/// <param name="destDirName">The data is copied to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported at the start of the copy</param>
		/// <param name="expectedEndProgress">The progress reported at the end of the copy</param>
		private static void BackupApplicationData(string destDirName,
			IReportsDataTransferProgress progressReporter = null, object progressReporterHandle = null,
			float expectedStartProgress = 0.0f, float expectedEndProgress = 1.0f)
		{
			try
			{
				// The host name restore file is created first so it is copied along with the
				// application data; it is deleted after the copy.
				UtilsLib.Singleton<HostNameUtils>.Instance.CreateHostNameRestoreFile();

				var dataSrcDir = new DirectoryInfo(PriroraPath.ProductApplicationDataDir);

				long totalAppDataDirSize = GetTotalAppDataDirSize(dataSrcDir);
				var dataDestDir = Directory.CreateDirectory(Path.Combine(destDirName, ProductDataDirName));

				// Guards against dividing by zero for an empty or unreadable source; e.g. 600
				// bytes over a 0.6 span gives 0.001 per byte.
				float progressPerByteFile = totalAppDataDirSize <= 0
					? 0.0f
					: (expectedEndProgress - expectedStartProgress)/totalAppDataDirSize;
				CopyDirProgressively(dataSrcDir, dataDestDir, progressReporter, progressReporterHandle,
					ref expectedStartProgress, progressPerByteFile);

				// Skipped if the copy throws, since the catch below does not delete the restore
				// file.
				UtilsLib.Singleton<HostNameUtils>.Instance.DeleteHostNameRestoreFile();
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"BackupApplicationData failed with {ex}");
			}
		}

		/// <summary>
		/// Copies the Windows Application and System Event Logs
		/// </summary>
		/// <param name="destDirName">Copy logs into this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported at the start of the copy</param>
		/// <param name="expectedEndProgress">The progress reported at the end of the copy</param>
		private static void BackupLogs(string destDirName, IReportsDataTransferProgress progressReporter = null,
			object progressReporterHandle = null, float expectedStartProgress = 0.0f, float expectedEndProgress = 1.0f)
		{
			try
			{
				if (progressReporter != null)
				{
					progressReporter.ReportProgress(progressReporterHandle, expectedStartProgress,
						"Copying Event Log data");
				}

				string destDir = Path.Combine(destDirName, "Events");
				Directory.CreateDirectory(destDir);

				BackupWindowsEventLog("Application", destDir);
				// Each of the two logs counts as half the span; for 0.7 to 0.9 the midpoint
				// reported is 0.8.
				float eventProgress = expectedStartProgress + (expectedEndProgress - expectedStartProgress)/2.0f;
				if (progressReporter != null)
				{
					progressReporter.ReportProgress(progressReporterHandle, eventProgress,
						"Copying Event Log data");
				}
				BackupWindowsEventLog("System", destDir);


				if (progressReporter != null)
				{
					progressReporter.ReportProgress(progressReporterHandle, expectedEndProgress,
						"Copying Event Log data");
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"BackupEventLogData failed with {ex}");
			}
		}

		/// <summary>
		/// Backup the Windows Event Log
		/// </summary>
		/// <param name="logName">the log to copy</param>
		/// <param name="destDirName">the directory containing the destination file</param>
		private static void BackupWindowsEventLog(string logName, string destDirName)
		{
			try
			{
				// include date with event log to prevent overwriting data between backups
				string logFilePrefix = "EventLog_" + logName;
				// "hh" is a 12-hour clock with no AM/PM, so exports twelve hours apart get the
				// same name; ExportLogAndMessages then fails for that log and only logs the error.
				string dateStamp = DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss");
				string logFile = $"{logFilePrefix}_{dateStamp}.evtx";

				string dstFile = Path.Combine(destDirName, logFile);
				var session = new EventLogSession();
				// The "*" query exports every event, with message text, so the file can be read on
				// another machine.
				session.ExportLogAndMessages(logName, PathType.LogName, "*", dstFile);
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, "BackupWindowsEventLog {0} failed with {1}", logName, ex);
			}
		}

		/// <summary>
		/// Copies a serial number file in the destination directory as the serial number of this console.
		/// </summary>
		/// <param name="destDirName">The serial number file will be copied to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported at the start of the copy</param>
		/// <param name="expectedEndProgress">The progress reported at the end of the copy</param>
		private static void BackupHardwareData(string destDirName,
			IReportsDataTransferProgress progressReporter = null, object progressReporterHandle = null,
			float expectedStartProgress = 0.0f, float expectedEndProgress = 1.0f)
		{
			try
			{
				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedStartProgress, "Copying serial number file");

				var serialNumberSrcFile = new FileInfo(Path.Combine(@"D:\", SerialNumberFileName));
				// CopyTo without overwrite throws if the file already exists; each backup normally
				// goes to a new timestamped directory.
				serialNumberSrcFile.CopyTo(Path.Combine(destDirName, SerialNumberFileName));

				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedEndProgress, "Copying serial number file");
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"BackupSerialNumberFile failed with {ex}");
			}
		}

		/// <summary>
		/// Writes a file containing the machine's software version in the destination directory.
		/// </summary>
		/// <param name="destDirName">The software version file will be written to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported before writing</param>
		/// <param name="expectedEndProgress">The progress reported after writing</param>
		private static void WriteSoftwareVersionFile(string destDirName,
			IReportsDataTransferProgress progressReporter = null, object progressReporterHandle = null,
			float expectedStartProgress = 0.0f, float expectedEndProgress = 1.0f)
		{
			try
			{
				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedStartProgress, "Writing software version file");

				using (var writer = File.CreateText(Path.Combine(destDirName, "SoftwareVersion.txt")))
					writer.WriteLine(ExeUtil.ExecutableVersionInfo.FileVersion);

				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedEndProgress, "Writing software version file");
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"WriteSoftwareVersionFile failed with {ex}");
			}
		}

		/// <summary>
		/// Writes a file containing the machine's name in the destination directory.
		/// </summary>
		/// <param name="destDirName">The machine name file will be written to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported before writing</param>
		/// <param name="expectedEndProgress">The progress reported after writing</param>
		private static void WriteMachineNameFile(string destDirName,
			IReportsDataTransferProgress progressReporter = null, object progressReporterHandle = null,
			float expectedStartProgress = 0.0f, float expectedEndProgress = 1.0f)
		{
			try
			{
				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedStartProgress, "Writing machine name file");

				using (var writer = File.CreateText(Path.Combine(destDirName, "MachineName.txt")))
					writer.WriteLine(ExeUtil.MachineName);

				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedEndProgress, "Writing machine name file");
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"WriteMachineNameFile failed with {ex}");
			}
		}
		
		/// <summary>
		/// Copies the product file in the destination directory.
		/// </summary>
		/// <param name="destDirName">The product file will be copied to this directory</param>
		/// <param name="progressReporter">An optional reporter of progress (for UI)</param>
		/// <param name="progressReporterHandle">An optional provider of a progress reporter handle (for UI)</param>
		/// <param name="expectedStartProgress">The progress reported before copying</param>
		/// <param name="expectedEndProgress">The progress reported after copying</param>
		private static void CopyProductFile(string destDirName, IReportsDataTransferProgress progressReporter = null,
			object progressReporterHandle = null, float expectedStartProgress = 0.0f,
			float expectedEndProgress = 1.0f)
		{
			try
			{
				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedStartProgress, "Copying product file");

				// File.Copy without overwrite fails if Product.txt already exists in the
				// destination.
				File.Copy(@"C:\PRIRORA\Product.txt", Path.Combine(destDirName, "Product.txt"));

				if (progressReporter != null)
					progressReporter.ReportProgress(progressReporterHandle, expectedEndProgress, "Copying product file");
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"CopyProductFile failed with {ex}");
			}
		}

		/// <summary>
		/// The directory on the backup device that DataTransfer uses for backup.
		/// </summary>
		internal static string BackupPath
		{
			// Relative to the removable drive root; callers combine it with the drive name.
			get { return Path.Combine(PriroraPath.ProductExportRootDirName, "DataBackup"); }
		}

		#region Data Transfer Functions API

		private static readonly SeverityTraceSource _trace =
			new SeverityTraceSource("DataTransferFunctions", SourceLevels.Information);

		public void Init(IReportsDataTransferProgress progressReporter = null, IPerformsStackDumps stackDumper = null)
		{
			// Init must run before the BackupData command is used, since ConDataBackup
			// dereferences _backupAssigner.
			_backupAssigner = new BackupDataAssignerFunction(progressReporter, stackDumper);
			RegisterCmds();
		}

		private void RegisterCmds()
		{
			CmdLevel cmdLevel = Interp.Instance.FindOrAddLevel("DataTransfer", null);
			cmdLevel.AddCmd(new Cmd("BackupData", "Backs up data from this machine to the first removable drive",
					ConDataBackup));
			cmdLevel.AddCmd(new Cmd("VerifyData", "Verifies backup data on the first removable drive", ConDataVerify));
		}

		private void ConDataBackup()
		{
			Console.WriteLine("Running backup task.");
			// Returns at once; the backup runs on a background task and its outcome is only
			// traced.
			_backupAssigner.PerformBackup();
		}

		private void ConDataVerify()
		{
			var backupDrive =
				DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
			if (backupDrive == null)
			{
				Console.WriteLine("No removable drives found.");
				return;
			}
			string candidateBackupRoot = Path.Combine(backupDrive.Name, BackupPath);
			string[] candidates = Directory.Exists(candidateBackupRoot)
				? Directory.GetDirectories(candidateBackupRoot)
				: new string[0];
			if (candidates.Length == 0)
			{
				Console.WriteLine("No backup directory found.");
				return;
			}
			// Sorts descending so the newest backup comes first; this relies on names from
			// "yyyy_MM_dd_HH_mm_ss", where ordinal order equals time order.
			Array.Sort(candidates, (s, next) => string.Compare(next, s, StringComparison.Ordinal));
			// sort depends on the fact that directories are named as a sortable timestamp
			string backupRootDir = Path.Combine(candidateBackupRoot, candidates[0]);
			Console.WriteLine("Found backup directory " + backupRootDir);
			// The result is only traced; the console shows no verdict.
			PerformVerify(backupRootDir);
		}

		#endregion

		#region Mechanism

		/// <summary>
		/// Calculates the total size, in bytes, of all files in a directory and its subdirectories.
		/// </summary>
		/// <param name="path">the directory to measure</param>
		/// <returns>the total size in bytes</returns>
		private static long GetTotalAppDataDirSize(DirectoryInfo path)
		{
			long fileCountInPath = 0;
			try
			{
				// An exception in any level keeps the sum found so far for that level and logs it,
				// so an unreadable folder counts as smaller than it is.
				fileCountInPath = path.GetFiles().Sum(file => file.Length);

				foreach (var subPath in path.GetDirectories())
				{
					fileCountInPath += GetTotalAppDataDirSize(subPath);
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot get file count for {path.FullName} with {ex}");
			}

			return fileCountInPath;
		}

		/// <summary>
		/// Copies a directory and all its files and subdirectories, recursively, progressively.
		/// 
		/// While copying, reports progress to the progress reporter, scaling the progress it reports
		/// so that the copy occurs between the supplied start and end progress.
		/// </summary>
		/// <param name="srcDir">the source directory</param>
		/// <param name="destDir">the destination directory</param>
		/// <param name="progressReporter">the optional progress reporter</param>
		/// <param name="progressReporterHandle">the optional progress reporter handle</param>
		/// <param name="expectedCurProgress">the progress reported at the start of copy</param>
		/// <param name="progressPerByteFile">a multiplier to convert file size to progress</param>
		private static void CopyDirProgressively(DirectoryInfo srcDir, DirectoryInfo destDir,
			IReportsDataTransferProgress progressReporter, object progressReporterHandle, ref float expectedCurProgress,
			float progressPerByteFile)
		{
			string newPath = destDir.FullName;
			// Copy all files/dirs into the destination directory progressively
			foreach (var f in srcDir.GetFiles())
			{
				try
				{
					string destFile = Path.Combine(newPath, f.Name);
					// Overwrites existing files so copying into an existing destination does not
					// fail.
					f.CopyTo(destFile, true);
				}
				catch (Exception ex)
				{
					_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot copy file {f.FullName} with {ex}");
				}
				// Progress advances even when the copy failed, keeping the bar in step with the
				// byte total.
				expectedCurProgress = ClipProgress(expectedCurProgress + (progressPerByteFile*f.Length));
				progressReporter?.ReportProgress(progressReporterHandle, expectedCurProgress, "Copying data");
			}

			foreach (var di in srcDir.GetDirectories())
			{
				// Copy each subdirectory using recursion
				try
				{
					string destSubDir = Path.Combine(newPath, di.Name);
					var dirInfoDest = new DirectoryInfo(destSubDir);
					// Skipped when the directory exists so repeated copies merge into it.
					if (!Directory.Exists(destSubDir))
					{
						dirInfoDest.Create();
					}
					CopyDirProgressively(di, dirInfoDest, progressReporter, progressReporterHandle,
						ref expectedCurProgress, progressPerByteFile);
				}
				catch (Exception ex)
				{
					_trace.TraceEvent(TraceEventType.Error, 0, $"Cannot copy sub-directory {di.FullName} with {ex}");
				}
			}
		}

		/// <summary>
		/// Clips progress to be in range [0,100]
		/// </summary>
		/// <param name="p">the progress to clip</param>
		/// <returns>the clipped progress</returns>
		private static float ClipProgress(float p)
		{
			// Clamps to 0..100, while the reporter expects 0.0..1.0, so the upper bound does not
			// limit fractions above 1.
			return Math.Min(Math.Max(0f, p), 100f);
		}

		#endregion Mechanism
	}
}
