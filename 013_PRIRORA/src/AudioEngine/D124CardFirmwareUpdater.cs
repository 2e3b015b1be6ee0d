using System;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	/// <summary>
	/// This is a class to handle D124 card updates
	/// </summary>
	internal class D124CardFirmwareUpdater
	{
		#region Fields

		/// <summary>
		/// The firmware folder and version file are looked up under the executable directory; the
		/// export copies FirmwareFileName from the same folder.
		/// </summary>
		private const string FirmwareDirectory = "Firmware124";
		private const string VersionFileName = "Firmware124_version.txt";
		private const string FirmwareFileName = "Firmware124.pof";
		/// <summary>
		/// Six version lines are created per DSP, one per card index 0 to 5, and every status
		/// message refreshes all six.
		/// </summary>
		private const int CardCount = 6;

		private readonly CardVersionFunction[] cardVersionFunctions;
		private readonly uint requiredVersion;
		private readonly string dspDisplayName;
		/// <summary>
		/// Static, so every instance on every DSP shares one export button; only the first
		/// constructor call creates it.
		/// </summary>
		private static D124CardFirmwareUpdater.FirmwareExportFunction firmwareExportFunction;

		#endregion

		#region Static Fields

		private static readonly SeverityTraceSource Log =
			new SeverityTraceSource("D124CardFirmwareUpdater", System.Diagnostics.SourceLevels.Information);

		#endregion

		#region Constructors

		public D124CardFirmwareUpdater(Connection connection)
		{
			// Read once per instance; a later change to the version file is not seen until a new
			// instance is built.
			requiredVersion = D124CardFirmwareUpdater.ReadRequiredVersion();

			dspDisplayName = connection.DisplayName;

			//create and init the D124 card version functions
			cardVersionFunctions = new CardVersionFunction[CardCount];
			foreach (int i in System.Linq.Enumerable.Range(0, CardCount))
			{
				// The redundancy rank text prefixes each assign name, so main and backup
				// connections register separate lines for the same card index.
				cardVersionFunctions[i] = new CardVersionFunction(connection.DspRedundancyRank.ToString(), i, this);
			}

			// make and store the singleton firmware export function if needed
			if (firmwareExportFunction == null)
			{
				firmwareExportFunction = new D124CardFirmwareUpdater.FirmwareExportFunction();
			}

			// register for AS status messages
			connection.RegisterHandler(
				63,
				this.OnVersionStatus);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Runs once per status message; ReadUInt is called once per card, so the six values are
		/// taken in card order 0 to 5.
		/// </summary>
		private void OnVersionStatus(RxMessage message)
		{
			// For each card on this DSP...
			foreach (int cardIndex in Enumerable.Range(0, CardCount))
			{
				uint currentVersion = message.ReadUInt();

				// A required version of 0 means the file was missing, unreadable or skipped, so no
				// update can be offered; the card's own version is still shown.
				if (requiredVersion == 0)
				{
					this.cardVersionFunctions[cardIndex].SendVersion(
						currentVersion.ToString(), "", "Error: Missing update file", false);
				}
				else if (currentVersion == 0)
				{
					// A card reporting 0 gets a blank line rather than a version comparison.
					this.cardVersionFunctions[cardIndex].SendEmptyVersion();
				}
				else
				{
					// Any difference counts as needing an update, older or newer; for example card
					// 41 against required 42 shows the update button, and 42 against 42 does not.
					bool updateRequired = currentVersion != requiredVersion;

					string statusText =
						updateRequired ? "Update required (refer to install notes)" : "Up to date";

					// Send version information & yes/no update symbols to the Nerve
					this.cardVersionFunctions[cardIndex].SendVersion(
						currentVersion.ToString(),
						requiredVersion.ToString(),
						statusText,
						updateRequired);
				}
			}
		}

		/// <summary>
		/// Returns 0 when update files are disabled, the file cannot be read, or the second line is
		/// absent or not a whole number; 0 is the "no update file" marker.
		/// </summary>
		private static uint ReadRequiredVersion()
		{
			uint num = 0;
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				string path = Path.Combine(
					PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory,
					D124CardFirmwareUpdater.FirmwareDirectory,
					D124CardFirmwareUpdater.VersionFileName);

				try
				{
					using (StreamReader streamReader = new StreamReader(path))
					{
						// Skip the first line
						streamReader.ReadLine();

						// The version sits on the second line; the first line is ignored, whatever
						// it holds.
						string text = streamReader.ReadLine();
						if (text != null)
						{
							// Throws on text that is not a plain unsigned number, which lands in
							// the catch below and yields 0.
							num = uint.Parse(text);
						}
					}
				}
				catch (Exception ex)
				{
					D124CardFirmwareUpdater.Log.TraceEvent(
						System.Diagnostics.TraceEventType.Error,
						0,
						"ReadRequiredVersion: file '{0}' failed with '{1}'",
						path,
						ex.Message);

					num = 0;
				}
			}
			return num;
		}

		#endregion

		/// <summary>
		/// A subclass of AssignerFunction that describes an assign in the Editor,
		/// which is used to update a line displaying D124 card information.
		/// </summary>
		private class CardVersionFunction : AssignerFunction
		{
			#region Fields
			private readonly D124CardFirmwareUpdater parentUpdater;
			#endregion

			#region Constructors

			public CardVersionFunction(string assignPrefix, int index, D124CardFirmwareUpdater parentUpdater)
				: base(
					assignPrefix + "DspD124CardVersionData",
					AssignerRegularity.Device,
					AssignerRegularityHelper.Min(AssignerRegularity.Device),
					index,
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
			/// This method is used to give this D124 card an empty line on the
			/// D-Info meter nerve, until status data is received from the DSP.
			/// </summary>
			public void SendEmptyVersion()
			{
				// An args object with no entries clears this card's line.
				this.SendToDisplays(
					new VersionListValueEventArgs());
			}

			/// <summary>
			/// This method is used to give this D124 card a version information line on the
			/// D-Info meter nerve.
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
							this.parentUpdater.dspDisplayName + " D124 Card " + (this.Index + 1),	// D-Info header
							currentVersion,						// Current version
							requiredVersion,				// Required version
							statusText,						// Status text
							showExportButton,                    // Whether to show export button
							"Update")                       // Label on update button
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
		private class FirmwareExportFunction : AssignerFunction
		{
			private const string ExportDirectory = @"Firmware\D124";

			/// <summary>
			/// Constructor
			/// </summary>
			public FirmwareExportFunction()
				: base(
					"D124CardFirmwareUpdate",
					AssignerRegularity.Device,
					AssignerRegularityHelper.Min(AssignerRegularity.Device),
					0,
					DisplayAs.D124FirmwareUpdate,
					inputRange: InputValidity.Button,
					outputRange: OutputValidity.Defined,
					units: DisplayUnits.NotTemperature,
					ledColour: LedColourType.NoLight,
					addToControlSurfaces: true)
			{
			}

			/// <summary>
			/// When the 'export firmware' button is pushed, this callback tries to copy
			/// the update firmware (*.pof) to the first removable drive.
			/// </summary>
			protected override void Input(ValueEventArgs e)
			{
				D124CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "User requested D124 card firmware export.");

				this.SendProgress(true, "Beginning D124 firmware export");

				// Only the first removable drive the system lists is used, even if several are
				// attached.
				DriveInfo usbDrive = DriveInfo.GetDrives()
					.FirstOrDefault(drive => drive.DriveType == System.IO.DriveType.Removable);
				if (usbDrive == null)
				{
					// complete with failure
					this.SendProgress(false, "Could not find a removable drive to export to");
					return;
				}

				try
				{
					// Unlike the D120 export, no version subfolder is added, so each export
					// overwrites the last one.
					string destDir = Path.Combine(
						usbDrive.Name,
						SystemFilePaths.ProductExportRootDirName,
						FirmwareExportFunction.ExportDirectory);

					if (!Directory.Exists(destDir))
					{
						Directory.CreateDirectory(destDir);
					}
				
					string source = Path.Combine(
						PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory,
						D124CardFirmwareUpdater.FirmwareDirectory,
						D124CardFirmwareUpdater.FirmwareFileName);

					string dest = Path.Combine(destDir, D124CardFirmwareUpdater.FirmwareFileName);

					// An existing file is removed first because File.Copy without overwrite throws
					// when the destination exists.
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

					// Any failure, including a missing source file, is reported to the user with
					// one generic message; the details go only to the log.
					D124CardFirmwareUpdater.Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Could not export firmware with {0}", ex);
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
		}
	}
}
