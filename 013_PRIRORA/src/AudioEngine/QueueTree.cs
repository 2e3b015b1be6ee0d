/*
 * Reports the D120 card firmware state for one DSP and exports the D120 firmware file to a
 * removable drive. The constructor reads the required version once, then creates a text version
 * row showing "Not connected" and a progress-popup export function. ListEmulator is called with
 * the detected variant and version and picks the row's message and button state; AttachToolbox
 * shows a lost connection. The export copies the .pof file into a folder named after the required
 * version.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;

using DspHardwareVariant = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.DspSoundCardHardwareVariant;

namespace AudioEngine
{
	internal sealed class QueueTree : DspSoundCardFirmwareUpdater
	{
		/// <summary>
		/// Destination folder under the drive's export root; Firmware120 below is the source folder
		/// beside the executable.
		/// </summary>
		const string DspPriroraFpgaFolder = "Firmware\\D120";
		const string DspPriroraFpgaFolder2 = "Firmware120";
		const string DspPriroraFpgaFilePath = "MADIMax_5CGXFC9E7F31C8N_D120.pof";
		const string DspPriroraFpgaVersionFilePath = "MADIMax_5CGXFC9E7F31C8N_D120_Version.txt";

		private static readonly SeverityTraceSource Source = new SeverityTraceSource("Dsp120CardFirmwareUpdater", SourceLevels.Information);

		/// <summary>
		/// Zero means no usable version file, which ListEmulator reports as a missing update file.
		/// </summary>
		private uint requiredVersion;
		private uint RequiredVersion
		{
			get => requiredVersion;
			set => requiredVersion = value;
		}

		private readonly DeploymentSettings deploymentSettings;
		private readonly ViewDesigner viewDesigner;

		private readonly string dspDisplayName;
		private string DspDisplayName => dspDisplayName;

		public QueueTree(string id, string displayName)
		{
			dspDisplayName = displayName;

			CurrentVersion = 0;
			HardwareVariant = 0;

			UpdateProcess();

			deploymentSettings = new DeploymentSettings(id, this);
			// Initial row shown until the first ListEmulator call.
			deploymentSettings.QuoteSolution(string.Empty, string.Empty, "Error: Not connected", false);
			viewDesigner = new ViewDesigner(id, this);
		}

		/// <summary>
		/// Stores both values before checking them, then tests in order: unsupported variant,
		/// missing required version, current 0 or 1, match; otherwise, e.g. current 10 and required
		/// 12, the button is enabled.
		/// </summary>
		internal override void ListEmulator(DspHardwareVariant variant, uint version)
		{
			HardwareVariant = variant;
			CurrentVersion = version;

			if (variant != DspHardwareVariant.Card120)
			{
				Source.TraceEvent(TraceEventType.Error, 0, $"{DspDisplayName} unsupported sound card hardware variant: {HardwareVariant.ToDescription()}");
				// An unsupported variant shows the same text as a missing current version, with
				// both version fields empty.
				deploymentSettings.QuoteSolution(string.Empty, string.Empty, "Error: No current version", false);
				return;
			}

			if (RequiredVersion == 0)
			{
				deploymentSettings.QuoteSolution(string.Empty, string.Empty, "Error: Missing update file", false);
				return;
			}

			// Both 0 and 1 count as no current version.
			if (CurrentVersion == 0x0 || CurrentVersion == 0x1)
			{
				Source.TraceEvent(TraceEventType.Error, 0, $"{DspDisplayName} 120 card firmware current version is missing: {CurrentVersion}");
				deploymentSettings.QuoteSolution(string.Empty, string.Empty, "Error: No current version", false);
				return;
			}

			// Invariant culture keeps the digits free of local number formatting.
			string current = CurrentVersion.ToString(CultureInfo.InvariantCulture);
			string required = RequiredVersion.ToString(CultureInfo.InvariantCulture);

			if (CurrentVersion == RequiredVersion)
			{
				deploymentSettings.QuoteSolution(current, required, "Up to date", false);
				return;
			}

			deploymentSettings.QuoteSolution(current, required, $"Press and hold button to export update file", true);
		}

		/// <summary>
		/// Changes only the display; CurrentVersion and HardwareVariant keep their last values.
		/// </summary>
		internal override void AttachToolbox()
		{
			deploymentSettings.QuoteSolution(string.Empty, string.Empty, "Error: Connection lost", false);
		}

		/// <summary>
		/// Resets the required version to 0 first, so any failure below leaves 0; the first line of
		/// the file is discarded and the second parsed.
		/// </summary>
		private void UpdateProcess()
		{
			RequiredVersion = 0;

			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				string versionPath = Path.Combine(ProcessUtil.ExecutableDirectory, DspPriroraFpgaFolder2, DspPriroraFpgaVersionFilePath);
				try
				{
					using (var sr = new StreamReader(versionPath))
					{
						sr.ReadLine();  // Discard assembly lines
						var line = sr.ReadLine();   // Required version
						if (line != null)
						{
							// UInt32.Parse throws on non-numeric text, which the catch below logs,
							// leaving 0.
							RequiredVersion = UInt32.Parse(line);
						}
					}
				}
				catch (Exception e)
				{
					Source.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersions: file '{0}' failed with '{1}'", versionPath, e.Message);
				}
			}
		}

		/// <summary>
		/// Read-only text row labelled with the DSP display name followed by " 120 Card".
		/// </summary>
		private sealed class DeploymentSettings : AssignerFunction
		{
			private readonly QueueTree windowInstance;

			/// <inheritdoc />
			public DeploymentSettings(string id, QueueTree window) :
				base($"{id}Dsp120CardVersionData",
					AssignerRegularity.Base, 0, 0,
					DisplayAs.Text)
			{
				windowInstance = window;
			}


			public void QuoteSolution(string currentVersion, string requiredVersion, string message, bool buttonEnabled)
			{
				var args = new VersionListValueEventArgs(new[] { new VersionData(
					windowInstance.DspDisplayName + " 120 Card",
					currentVersion,
					requiredVersion,
					message,
					buttonEnabled,
					"Update",
					0, 0, 0) });
				SendToDisplays(args);
			}

			protected override void Input(ValueEventArgs e)
			{
				// Read only
			}
		}

		/// <summary>
		/// User-triggered export; it reads the required version from its owner to name the
		/// destination folder.
		/// </summary>
		private sealed class ViewDesigner : AssignerFunction
		{
			private readonly QueueTree pathCache;

			/// <inheritdoc />
			public ViewDesigner(string id, QueueTree window) :
				base($"{id}Dsp120CardFirmwareUpdate",
					AssignerRegularity.Base, 0, 0,
					DisplayAs.ProgressPopup, null, InputValidity.Valid)
			{
				pathCache = window;
			}

			protected override void Input(ValueEventArgs e)
			{
				Source.TraceEvent(TraceEventType.Information, 0, $"User requested D120 card firmware export.");

				LoadControl(true, "Beginning D120 firmware export");

				var removableUsb = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
				if (removableUsb == null)
				{
					LoadControl(false, "Could not find a removable drive to export to");
					return;
				}


				try
				{
					// Ensure we have a relatives FPGA folder
					string firmware = Path.Combine(removableUsb.Name, SystemFilePaths.ProductExportRootDirName, DspPriroraFpgaFolder, pathCache.RequiredVersion.ToString(CultureInfo.InvariantCulture));
					if (!Directory.Exists(firmware))
					{
						Directory.CreateDirectory(firmware);
					}

					string firmwareBinPath = Path.Combine(ProcessUtil.ExecutableDirectory, DspPriroraFpgaFolder2, DspPriroraFpgaFilePath);
					string updateFileDest = Path.Combine(firmware, DspPriroraFpgaFilePath);

					// File.Copy without overwrite throws if the destination exists, so an earlier
					// copy is deleted first.
					if (File.Exists(updateFileDest))
					{
						File.Delete(updateFileDest);
					}

					File.Copy(firmwareBinPath, updateFileDest);

					LoadControl(false, "Firmware export finished", 100);
				}
				catch (Exception ex)
				{
					LoadControl(false, "Firmware export failed", 0);
					Source.TraceEvent(TraceEventType.Error, 0, $"Could not export firmware with {ex}");
					
				}
			}

			private void LoadControl(bool status, string notice, int value = 0)
			{
				SendToDisplays(new ProgressPopupValueEventArgs(status, notice, value));
			}
		}
	}
}
