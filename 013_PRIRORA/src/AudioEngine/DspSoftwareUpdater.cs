/*
 * Keeps the DSP's software in step with update files stored relative to the executable's
 * directory, and publishes a single status row to the displays. At construction, each hardware
 * variant's app file is scanned for its embedded version string, and a "not connected" status is
 * published. SetCurrentVersion and SetConsoleRestartRequired store state and then re-evaluate the
 * status through UpdateStatus. ResetCurrentVersion clears that state when the connection is lost.
 * UpdateDspCode and UpdateDspMonitor transfer a file over the connection as a delete, one or more
 * write chunks and a make-boot command, always in that order.
 */
namespace AudioEngine
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	using PRIRORA.AssignerLib;
	using PRIRORA.NetworkTypes;
	using PRIRORA.Severity;
	using PRIRORA.UtilsLib;

	internal class DspSoftwareUpdater
	{
		/// <summary>
		/// These are the names used on the DSP side. UpdateFile deletes, writes and boot-marks
		/// under these names, whatever the local source file is called.
		/// </summary>
		private const string appFileName = "app.rtb";
		private const string monitorFileName = "mon.rtb";
		/// <summary>
		/// This ASCII text is searched for in each app file, and the version is read from the bytes
		/// right after it.
		/// </summary>
		private const string versionMarker = "This is the software version ";

		/// <summary>
		/// Pairs an app file's local path with the version read from it. Version is only assigned
		/// in the constructor, so a file changed later is not re-read.
		/// </summary>
		private struct DspFileInfo
		{
			private string fullPath;
			private string version;

			public string FullPath
			{
				get { return this.fullPath; }
				set { this.fullPath = value; }
			}
			public string Version
			{
				get { return this.version; }
				set { this.version = value; }
			}
		}

		private readonly string monitorFilePath;
		/// <summary>
		/// Keyed by hardware variant. GetRequiredVersion and UpdateDspCode only act on variants
		/// present here and log an error for any other.
		/// </summary>
		private readonly Dictionary<DspHardwareVariant, DspFileInfo> appFiles = new Dictionary<DspHardwareVariant, DspFileInfo>();

		private readonly PRIRORA.AudioEngineLib.Connection connection;

		/// <summary>
		/// An empty string means no version is known. UpdateStatus tests for exactly this value.
		/// </summary>
		private string currentVersion = "";
		private bool consoleRestartRequired;
		private readonly DspSoftwareVersionDataFunction versionData;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("DspSoftwareUpdater", SourceLevels.Information);

		/// <summary>
		/// File names are combined with the executable's directory. An app file that cannot be read
		/// gets an empty Version rather than failing construction, because ReadFile returns null
		/// and IndexOf then reports no match.
		/// </summary>
		public DspSoftwareUpdater(PRIRORA.AudioEngineLib.Connection connection, string monitorFile, Dictionary<DspHardwareVariant, string> appFileNames)
		{
			this.connection = connection;

			this.monitorFilePath = Path.Combine(ProcessUtil.ExecutableDirectory, monitorFile);

			foreach (KeyValuePair<DspHardwareVariant, string> entry in appFileNames)
			{
				string fullPath = Path.Combine(ProcessUtil.ExecutableDirectory, entry.Value);

				this.appFiles.Add(entry.Key,
					new DspFileInfo()
					{
						FullPath = fullPath,
						Version = ReadVersionFromFile(fullPath)
					});
			}

			versionData = new DspSoftwareVersionDataFunction(this.connection);
			// Publishes a status before any version is known, so the displays have a row from the
			// start.
			versionData.SendVersionData("", "", "Error: Not connected", false);

			this.ConsoleRestartRequired = false;
		}

		public bool ConsoleRestartRequired
		{
			get { return consoleRestartRequired; }
			private set { consoleRestartRequired = value; }
		}

		public void ResetCurrentVersion()
		{
			// Clearing the current version makes UpdateStatus report "No current version" until
			// SetCurrentVersion is called again.
			this.currentVersion = "";

			versionData.SendVersionData("", "", "Error: Connection lost", false);
		}

		public string GetCurrentVersion()
		{
			return currentVersion;
		}

		private void UpdateStatus(string current, string required)
		{
			// Checks read the stored currentVersion, not the "current" argument; callers set the
			// field first, as SetCurrentVersion does.
			if (this.currentVersion.Equals(""))
			{
				versionData.SendVersionData(this.currentVersion, required, "Error: No current version", false);
				return;
			}

			if (required.Equals(""))
			{
				versionData.SendVersionData(this.currentVersion, required, "Error: Missing update file", false);
				return;
			}

			// After SetConsoleRestartRequired a matching version still reports a restart rather than up to
			// date, and the flag is never reset in this class.
			if (this.currentVersion.Equals(required) && this.ConsoleRestartRequired)
			{
				versionData.SendVersionData(this.currentVersion, required, "Console restart required", false);
				return;
			}

			if (this.currentVersion.Equals(required) && !this.ConsoleRestartRequired)
			{
				versionData.SendVersionData(this.currentVersion, required, "Up to date", false);
				return;
			}

			// Reached only when a current version is known, a required one exists and the two
			// differ. This is the only status sent with updateAvailable set to true.
			versionData.SendVersionData(this.currentVersion, required, "Automatic update pending", true);
		}

		/// <summary>
		/// Example: a current version "1.2" against a required "1.3" gives "Automatic update
		/// pending"; against "1.2" it gives "Up to date", unless a console restart was flagged
		/// earlier.
		/// </summary>
		public void SetCurrentVersion(string version, DspHardwareVariant variant)
		{
			this.currentVersion = version;

			string required = this.GetRequiredVersion(variant);

			this.UpdateStatus(version, required);
		}

		/// <summary>
		/// Re-evaluates the status immediately, using the last stored current version.
		/// </summary>
		public void SetConsoleRestartRequired(DspHardwareVariant variant)
		{
			this.ConsoleRestartRequired = true;

			this.UpdateStatus(this.currentVersion, this.GetRequiredVersion(variant));
		}

		/// <summary>
		/// An unknown variant is logged and yields an empty string, which UpdateStatus reports as a
		/// missing update file.
		/// </summary>
		public string GetRequiredVersion(DspHardwareVariant variant)
		{
			if (this.appFiles.ContainsKey(variant))
			{
				return this.appFiles[variant].Version;
			}

			trace.TraceEvent(TraceEventType.Error, 0, "Required version is not known for DspHardwareVariant {0}", variant);
			return String.Empty;
		}

		public bool IsUpToDate(DspHardwareVariant variant)
		{
			string required = this.GetRequiredVersion(variant);
			return this.currentVersion.Equals(required);
		}

		/// <summary>
		/// Returns an empty string unless one of the two ProcessUtil flags allows access to update
		/// files.
		/// </summary>
		private static string ReadVersionFromFile(string filePath)
		{
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles || PRIRORA.TempestUtils.ProcessUtil.ConnectToDsp)
			{
                byte[] data = ReadFile(filePath);

                int position = IndexOf(data, GetAsciiBytes(versionMarker));

				if (position > 0)
				{
					// Takes a fixed window of 16 ASCII characters after the marker, so the version
					// has to end with a space inside that window.
					string version = System.Text.Encoding.ASCII.GetString(data, position + versionMarker.Length, 16);
					int end = version.IndexOf(' ');

					// Example: a window reading "2.10.3 build 7..." gives "2.10.3". A window with
					// no space, or one that starts with a space, returns an empty string.
					if (end > 0)
					{
						version = version.Substring(0, end);
						return version;
					}
				}
			}

			return "";
		}

		private static byte[] GetAsciiBytes(string text)
		{
			return System.Text.Encoding.ASCII.GetBytes(text);
		}

		private static bool IsInvalidSearch(byte[] data, byte[] pattern)
		{
			return data == null || pattern == null || data.Length == 0 || pattern.Length == 0 || pattern.Length > data.Length;
		}

		/// <summary>
		/// Rejects offsets where the pattern would run past the end of the data, so IndexOf can try
		/// every index without its own bounds check.
		/// </summary>
		private static bool MatchesAt(byte[] data, int offset, byte[] pattern)
		{
			if (pattern.Length > (data.Length - offset))
			{
				return false;
			}

			for (int i = 0; i < pattern.Length; i++)
			{
				if (data[offset + i] != pattern[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A plain linear search that returns the offset of the first match, or -1 for null, empty
		/// or too-short data.
		/// </summary>
		private static int IndexOf(byte[] data, byte[] pattern)
		{
			if (IsInvalidSearch(data, pattern))
			{
				return -1;
			}

			for (int i = 0; i < data.Length; i++)
			{
				if (MatchesAt(data, i, pattern))
				{
					return i;
				}
			}

			return -1;
		}

		public void UpdateDspCode(DspHardwareVariant variant)
		{
			if (this.appFiles.ContainsKey(variant))
			{
				trace.TraceEvent(TraceEventType.Information, 0, "Updating dsp code: current version=" + this.currentVersion +
					", required version=" + this.appFiles[variant].Version);
				this.UpdateFile(this.appFiles[variant].FullPath, appFileName);
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "Unknown DSP app file info for hardware variant {0}.", variant);
			}

		}

		public void UpdateDspMonitor()
		{
			trace.TraceEvent(TraceEventType.Information, 0, "Updating dsp monitor.");
			this.UpdateFile(this.monitorFilePath, monitorFileName);
		}

		/// <summary>
		/// The order is fixed: delete the old DSP file, write the new contents, then mark the file
		/// bootable.
		/// </summary>
		private void UpdateFile(string srcFilePath, string destFileName)
		{
			byte[] data = ReadFile(srcFilePath);

			if (data == null)
			{
				return;
			}

			this.DeleteFile(destFileName);
			this.SendFile(srcFilePath, data, destFileName);
			this.MakeBoot(destFileName);
		}

		private static byte[] ReadFile(string filePath)
		{
			try
			{
				return File.ReadAllBytes(filePath);
			}
			catch (Exception exception)
			{
				trace.TraceEvent(TraceEventType.Error, 0, "ReadFile: file '{0}' failed with '{1}'", filePath, exception.Message);
				// Returns null instead of throwing; UpdateFile then sends nothing at all, not even
				// the delete.
				return null;
			}
		}

		/// <summary>
		/// Splits the data into messages of at most 1048576 bytes. For example, a 2,500,000-byte
		/// file goes out as 1048576, 1048576 and 402848 bytes. An empty file sends no write message
		/// at all.
		/// </summary>
		private void SendFile(string srcFilePath, byte[] data, string destFileName)
		{
			trace.TraceEvent(TraceEventType.Information, 0, "SendFile dsp srcFilePath=" + srcFilePath + ", destFileName=" + destFileName);

			int remaining = data.Length;
			int offset = 0;

			while (remaining > 0)
			{
				// The buffer is 1024 bytes larger than the biggest chunk, which leaves room for
				// the NUL-terminated name and the length int ahead of the data.
				PRIRORA.AudioEngineLib.TxMessage message = PRIRORA.AudioEngineLib.TxMessage.Allocate(20, 1049600);
				message.AddString(destFileName);

				int chunkLength;

				if (remaining < 1048576)
				{
					chunkLength = remaining;
				}
				else
				{
					chunkLength = 1048576;
				}

				// Each chunk carries the destination name and its own byte count ahead of its
				// data.
				message.AddInt(chunkLength);
				message.AddBytes(data, offset, chunkLength);

				offset += chunkLength;
				remaining -= chunkLength;

				this.connection.SendMessage(message, true);
			}
		}

		private void DeleteFile(string fileName)
		{
			trace.TraceEvent(TraceEventType.Information, 0, "DeleteFile dsp fileName=" + fileName);
			PRIRORA.AudioEngineLib.TxMessage message = PRIRORA.AudioEngineLib.TxMessage.Allocate(22, 128);

			message.AddString(fileName);
			this.connection.SendMessage(message, true);
		}

		private void MakeBoot(string fileName)
		{
			trace.TraceEvent(TraceEventType.Information, 0, "MakeBoot dsp fileName=" + fileName);
			PRIRORA.AudioEngineLib.TxMessage message = PRIRORA.AudioEngineLib.TxMessage.Allocate(21, 128);

			message.AddString(fileName);
			this.connection.SendMessage(message, true);
		}

		/// <summary>
		/// An output-only display function: Input does nothing, and SendVersionData pushes one
		/// version row.
		/// </summary>
		internal sealed class DspSoftwareVersionDataFunction : AssignerFunction
		{
			private readonly PRIRORA.AudioEngineLib.Connection connection;

			/// <summary>
			/// The name is prefixed with the connection's DspRedundancyRank, so each rank registers
			/// under its own name.
			/// </summary>
			public DspSoftwareVersionDataFunction(PRIRORA.AudioEngineLib.Connection connection) : base(
					connection.DspRedundancyRank + "DspSoftwareVersionData", AssignerRegularity.advanced, 0, 0, DisplayAs.deviceSoftware, null, InputValidity.dsp, OutputValidity.database, DisplayUnits.noUnits)
			{
				this.connection = connection;
			}

			public void SendVersionData(string currentVersion, string requiredVersion, string status, bool updateAvailable)
			{
				// The row is labelled with the connection's display name followed by " Software".
				VersionListValueEventArgs args = new VersionListValueEventArgs(new VersionData[] {
										new VersionData(this.connection.DisplayName + " Software", currentVersion, requiredVersion, status, updateAvailable, "Update")
									});

				this.SendToDisplays(args);
			}

			protected override void Input(ValueEventArgs e)
			{
			}
		}
	}
}
