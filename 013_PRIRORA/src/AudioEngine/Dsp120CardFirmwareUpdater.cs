using System;
using System.Globalization;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	/// <summary>
	/// This is a class to handle D120 card FPGA updates
	/// </summary>
	internal sealed class Dsp120CardFirmwareUpdater : DspSoundCardFirmwareUpdater
	{
		#region Private Fields

		/// <summary>
		/// A version-numbered subfolder is added under this path at export time.
		/// </summary>
		private const string ExportDirectory = @"Firmware\D120";

		/// <summary>
		/// The directory holding the firmware and its version information
		/// </summary>
		private const string FirmwareDirectory = "Firmware120";
		/// <summary>
		/// Filename for the update firmware.
		/// </summary>
		private const string FirmwareFileName = "MADIMax_5CGXFC9E7F31C8N_D120.pof";
		/// <summary>
		/// Filename for the version data for the update; this is loaded in
		/// the 'ReadRequiredVersion' method, below.
		/// </summary>
		private const string VersionFileName = "MADIMax_5CGXFC9E7F31C8N_D120_Version.txt";

		/// <summary>
		/// The version of the firmware required by the DSP
		/// </summary>
		private uint requiredVersion;

		private readonly VersionFunction versionFunction;
		private readonly FirmwareExportFunction exportFunction;
		private readonly string dspDisplayName;

		#endregion

		#region Static Fields

		private static readonly SeverityTraceSource Log =
			new SeverityTraceSource("Dsp120CardFirmwareUpdater", System.Diagnostics.SourceLevels.Information);

		#endregion

		#region Constructor

		public Dsp120CardFirmwareUpdater(string assignPrefix, string dspDisplayName)
		{
			this.dspDisplayName = dspDisplayName;

			// Starts as not present with version 0, so the display reads "Not connected" until the
			// DSP reports a card.
			this.CurrentVersion = 0;
			this.HardwareVariant =
				DspSoundCardHardwareVariant.NotPresent;
			// Must run before the export function is built, since export uses RequiredVersion to
			// name its folder.
			this.ReadRequiredVersion();

			this.versionFunction = new VersionFunction(assignPrefix, this);
			this.versionFunction.SendVersion(
				string.Empty,
				string.Empty,
				"Error: Not connected",
				false);

			this.exportFunction = new FirmwareExportFunction(assignPrefix, this);
		}

		#endregion

		#region Properties

		private uint RequiredVersion
		{
			get
			{
				return this.requiredVersion;
			}
			set
			{
				this.requiredVersion = value;
			}
		}

		private string DspDisplayName
		{
			get
			{
				return this.dspDisplayName;
			}
		}

		#endregion

		#region Public method overrides

		/// <summary>
		/// Order of checks matters: hardware variant first, then missing update file, then missing
		/// card version, so only a Madi120 card with both versions known is compared.
		/// </summary>
		internal override void Initialise(
			DspSoundCardHardwareVariant hardwareVariant,
			uint currentVersion)
		{
			this.HardwareVariant = hardwareVariant;
			this.CurrentVersion = currentVersion;

			// Report firmware installed info - if needed
			if (hardwareVariant != DspSoundCardHardwareVariant.D120) // should never happen
			{
				Dsp120CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, this.DspDisplayName + " unsupported sound card hardware variant: " + this.HardwareVariant.ToDescription());

				// Send version information to the Nerve
				this.versionFunction.SendVersion(
					string.Empty,
					string.Empty,
					"Error: No current version",
					false);
			}
			else if (this.RequiredVersion == 0) // No version file - prevent update
			{
				// Send version information to the Nerve
				this.versionFunction.SendVersion(
					string.Empty,
					string.Empty,
					"Error: Missing update file",
					false);
			}
			else if (this.CurrentVersion == 0 || this.CurrentVersion == 1)
			{
				Dsp120CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, this.DspDisplayName + " 120 card firmware current version is missing: " + CurrentVersion.ToString());

				// Send version information to the Nerve
				this.versionFunction.SendVersion(
					string.Empty,
					string.Empty,
					"Error: No current version",
					false);
			}
			else
			{
				// Success - send version info to the Nerve
				string currentText = CurrentVersion.ToString(CultureInfo.InvariantCulture);
				string requiredText = this.RequiredVersion.ToString(CultureInfo.InvariantCulture);

				// Any mismatch, older or newer, offers the export button.
				if (CurrentVersion == RequiredVersion)
				{
					this.versionFunction.SendVersion(
						currentText,
						requiredText,
						"Up to date",
						false);
				}
				else
				{
					this.versionFunction.SendVersion(
						currentText,
						requiredText,
						"Press and hold button to export update file",
						true);
				}
			}
		}

		/// <summary>
		/// Clears the versions from the line, keeping only the lost-connection status.
		/// </summary>
		internal override void Refresh()
		{
			// Send version information to the Nerve
			this.versionFunction.SendVersion(
				string.Empty,
				string.Empty,
				"Error: Connection lost",
				false);
		}

		#endregion

		#region Private Methods

		private void ReadRequiredVersion()
		{
			// Reset to 0 first, so any path that fails to parse leaves the "missing update file"
			// marker in place.
			this.RequiredVersion = 0;
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				string path = Path.Combine(
					PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory,
					Dsp120CardFirmwareUpdater.FirmwareDirectory,
					Dsp120CardFirmwareUpdater.VersionFileName);

				try
				{
					using (StreamReader streamReader = new StreamReader(path))
					{
						// Skip the first line
						streamReader.ReadLine();

						string text = streamReader.ReadLine();
						if (text != null)
						{
							this.RequiredVersion = uint.Parse(text);
						}
					}
				}
				catch (Exception ex)
				{
					Dsp120CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersions: file '{0}' failed with '{1}'", path, ex.Message);
				}
			}
		}

		#endregion

		/// <summary>
		/// A subclass of AssignerFunction that describes an assign in the Editor,
		/// which is used to update a line displaying D120 card information.
		/// </summary>
		private sealed class VersionFunction : AssignerFunction
		{
			#region Fields

			private readonly Dsp120CardFirmwareUpdater parentUpdater;

			#endregion

			#region Constructors

			public VersionFunction(string assignPrefix, Dsp120CardFirmwareUpdater parentUpdater)
				: base(
					assignPrefix + "Dsp120CardVersionData",
					AssignerRegularity.Device,
					0, // busWidth
					0, //address
					DisplayAs.D124Versions,
					inputRange: InputValidity.Defined,
					outputRange: OutputValidity.Defined,
					units: DisplayUnits.NotTemperature,
					ledColour: LedColourType.NoLight,
					addToControlSurfaces: true)
			{
				this.parentUpdater = parentUpdater;
			}

			#endregion

			#region Methods

			/// <summary>
			/// This method is called to fill in a version information line on the D-Info meter nerve.
			/// </summary>
			public void SendVersion(
				string currentVersion,
				string requiredVersion,
				string statusText,
				bool showExportButton)
			{
				VersionListValueEventArgs versionData = new VersionListValueEventArgs(new[]
					{
						new VersionData(
							this.parentUpdater.DspDisplayName + " 120 Card",	/* D-Info header*/
							currentVersion,						/* Current version */
							requiredVersion,				/* Required version */
							statusText,						/* Status text */
							showExportButton,                    /* Whether to show export button */
							"Update")                       /* Label on update button */
					});

				this.SendToDisplays(versionData);
			}

			protected override void Input(ValueEventArgs e)
			{
				// should never happen
			}

			#endregion
		}

		/// <summary>
		/// A subclass of AssignerFunction that describes an assign in the Editor,
		/// which is used to tell the D-Info meter nerve that new card firmware is available
		/// </summary>
		private sealed class FirmwareExportFunction : AssignerFunction
		{
			#region Fields

			private readonly Dsp120CardFirmwareUpdater parentUpdater;

			#endregion

			#region Constructors

			public FirmwareExportFunction(string assignPrefix, Dsp120CardFirmwareUpdater parentUpdater)
				: base(
					assignPrefix + "Dsp120CardFirmwareUpdate",
					AssignerRegularity.Device,
					0, // busWidth
					0, //address
					DisplayAs.D124FirmwareUpdate,
					inputRange: InputValidity.Button,
					outputRange: OutputValidity.Defined,
					units: DisplayUnits.NotTemperature,
					ledColour: LedColourType.NoLight,
					addToControlSurfaces: true)
			{
				this.parentUpdater = parentUpdater;
			}

			#endregion

			#region Methods

			/// <summary>
			/// When the 'export firmware' button is pushed, this callback tries to copy
			/// the update firmware (*.pof) to the first removable drive.
			/// </summary>
			protected override void Input(ValueEventArgs e)
			{
				Dsp120CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "User requested D120 card firmware export.");

				this.SendProgress(true, "Beginning D120 firmware export");

				DriveInfo usbDrive = DriveInfo.GetDrives()
					.FirstOrDefault(drive => drive.DriveType == System.IO.DriveType.Removable);
				if (usbDrive == null)
				{
					// complete with failure
					this.SendProgress(
						false,
						"Could not find a removable drive to export to");
					return;
				}

				try
				{
					// Attempt to create the relevant directory
					string destDir = Path.Combine(
						usbDrive.Name,
						SystemFilePaths.ProductExportRootDirName,
						Dsp120CardFirmwareUpdater.ExportDirectory,				// Firmware\D120
						this.parentUpdater.RequiredVersion.ToString(CultureInfo.InvariantCulture)); // required version as the subdirectory

					if (!Directory.Exists(destDir))
					{
						Directory.CreateDirectory(destDir);
					}

					string source = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory,
						Dsp120CardFirmwareUpdater.FirmwareDirectory,
						Dsp120CardFirmwareUpdater.FirmwareFileName);

					string dest = Path.Combine(destDir, Dsp120CardFirmwareUpdater.FirmwareFileName);

					// Delete first because File.Copy without overwrite throws on an existing file.
					if (File.Exists(dest))
					{
						File.Delete(dest);
					}

					File.Copy(source, dest);

					// complete with success
					this.SendProgress(false, "Firmware export finished", 100);
				}
				catch (Exception ex)
				{
					// complete with failure
					this.SendProgress(false, "Firmware export failed");

					Dsp120CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Could not export firmware with {0}", ex);
				}
			}

			private void SendProgress(bool isRunning, string message, int percent = 0)
			{
				this.SendToDisplays(
					new ProgressPopupValueEventArgs(
						isRunning,
						message,
						percent,
						null));
			}

			#endregion
		}
	}
}
