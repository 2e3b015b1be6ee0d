/*
 * Runs a data backup to the first removable drive on a background task when a Pulse switch input
 * arrives or PerformBackup is called. Each run tries a static mutex without waiting, so a request
 * made while another run holds it is logged and dropped. The run names a timestamped directory
 * under DataTransferFunctions.BackupPath and passes it, with the stored reporter and dumper, to
 * DataTransferFunctions.PerformBackup; on a console it then checks the result with PerformVerify.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using SeverityTraceSource = PRIRORA.Severity.SeverityTraceSource;
using ThreadManager = PRIRORA.UtilsLib.ThreadManager;
using ValueEventArgs = PRIRORA.NetworkTypes.ValueEventArgs;

namespace RalneRen.Platform
{
	internal class BackupDataAssignerFunction : PRIRORA.AssignerLib.AssignerFunction
	{
		private readonly PRIRORA.RalneRen.Platform.Backup.IReportsDataTransferProgress progressReporter;

		private readonly PRIRORA.RalneRen.Platform.Backup.IPerformsStackDumps stackDumper;

		/// <summary>
		/// Either argument may be null: progressReporter is only called here through ?., and both
		/// go to DataTransferFunctions.PerformBackup, which checks them for null.
		/// </summary>
		public BackupDataAssignerFunction(PRIRORA.RalneRen.Platform.Backup.IReportsDataTransferProgress progressReporter, PRIRORA.RalneRen.Platform.Backup.IPerformsStackDumps stackDumper)
			: base("BackupLogs", PRIRORA.NetworkTypes.AssignerRegularity.Quanta, 0, 0)
		{
			this.progressReporter = progressReporter;
			this.stackDumper = stackDumper;
		}

		private static readonly SeverityTraceSource _trace = new SeverityTraceSource("BackupDataAssignerFunction",
			SourceLevels.Information);

		/// <summary>
		/// Static and unnamed, so it serialises backups across all instances in this process only.
		/// </summary>
		private static readonly Mutex _backupMutex = new Mutex();

		#region Backup Task -- Called by BackupThread.  Implements BackupData functionality

		protected override void Input(ValueEventArgs e)
		{
			var switchValueEventArgs = e as PRIRORA.NetworkTypes.SwitchValueEventArgs;
			// Only a Pulse switch event starts a backup; any other event is ignored.
			if (switchValueEventArgs != null && switchValueEventArgs.SwitchValue == PRIRORA.NetworkTypes.SwitchEventType.Pulse)
				PerformBackup();
		}

		internal void PerformBackup()
		{
			// Returns at once; BackupDataTask catches and logs its own exceptions.
			Task.Run(() => BackupDataTask());
		}

		private void BackupDataTask()
		{
			bool gotBackupMutex = false;
			try
			{
				ThreadManager.AddAndSetDebugName("Data Backup");

				_trace.TraceEvent(TraceEventType.Information, 0, "User requested backup data.");

				try
				{
					// A zero timeout tests without blocking; false means another run holds the
					// mutex.
					gotBackupMutex = _backupMutex.WaitOne(0);
				}
				catch (AbandonedMutexException)
				{
					// An abandoned mutex is still acquired by this thread, so the run proceeds and
					// must release it.
					gotBackupMutex = true;
				}

				if (!gotBackupMutex)
				{
					_trace.TraceEvent(TraceEventType.Error, 0,
						"Cannot backup. Another restore or backup is already in progress.");
					return;
				}

				var backupDrive =
					DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
				if (backupDrive == null)
				{
					_trace.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");
					progressReporter?.ReportStatus("No removable drives found");
					return;
				}

				// Zero-padded fields from year to seconds, with 24-hour HH, make these names sort
				// by time as ordinal strings, which ConDataVerify relies on to pick the newest.
				string timeStamp = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
				string backupTimeDir = Path.Combine(backupDrive.Name, PRIRORA.RalneRen.Platform.Backup.DataTransferFunctions.BackupPath, timeStamp);

				PRIRORA.RalneRen.Platform.Backup.DataTransferFunctions.PerformBackup(backupTimeDir, progressReporter, stackDumper);

				// PerformBackup logs and swallows its own failures, so this check is what reports
				// an insufficient backup.
				if (ProcessUtil.IsOnAConsole && !PRIRORA.RalneRen.Platform.Backup.DataTransferFunctions.PerformVerify(backupTimeDir))
				{
					_trace.TraceEvent(TraceEventType.Error, 0, "Failed to verify data in directory " + backupTimeDir);
					progressReporter?.ReportStatus(
						"Backup has completed, but the backup data is not sufficient for a system restore");
				}
			}
			catch (Exception ex)
			{
				_trace.TraceEvent(TraceEventType.Error, 0, $"Data backup failed with {ex}");
			}
			finally
			{
				// Released on the same thread that acquired it, as Mutex requires; releasing an
				// unowned mutex would throw.
				if (gotBackupMutex)
					_backupMutex.ReleaseMutex();

				ThreadManager.ClearDebugName();
			}
		}

		#endregion BackupTask
	}
}
