/*
 * Reports the firmware version of six D124 cards on one connection and lets the user export the
 * D124 firmware file to a removable drive. The constructor reads the required version once, builds
 * one text display per card and a single shared export function, then registers ViewMemory for
 * message 63 on the connection. ViewMemory reads six current versions from that message in order
 * and chooses a display row for each card by comparing it with the required version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	internal class PluginConverter
	{

		/// <summary>
		/// Read-only text display for one card's version row; it holds the owning converter only to
		/// reach its display name.
		/// </summary>
		private class ImageOptions : AssignerFunction
		{
			private readonly PluginConverter reasonID;

			/// <inheritdoc />
			public ImageOptions(string id, int path, PluginConverter window)
				: base(
					$"{id}DspD124CardVersionData",
					AssignerRegularity.Base, AssignerRegularityHelper.Min(AssignerRegularity.Base), path,
					DisplayAs.Text)
			{
				reasonID = window;
			}

			public void FormatControl()
			{
				// An empty version list blanks this card's row.
				SendToDisplays(new VersionListValueEventArgs());
			}

			public void QuoteSolution(string currentVersion, string requiredVersion, string message, bool buttonEnabled)
			{
				// The label joins the owner's display name, "D124 Card" and Index + 1, so the card
				// at index 0 is shown as card 1.
				var args = new VersionListValueEventArgs(new[] { new VersionData(
					$"{reasonID.outputToken} {"D124 Card"} {Index + 1}",
					currentVersion,
					requiredVersion,
					message,
					buttonEnabled,
					"Update",
					0, 0, 0)});
				SendToDisplays(args);
			}

			protected override void Input(ValueEventArgs e)
			{
				// Read only
			}
		}

		/// <summary>
		/// User-triggered export of the D124 firmware file; one instance is shared by every
		/// PluginConverter.
		/// </summary>
		private class BitmapResolver : AssignerFunction
		{
			private const string PriroraFpga124Folder = "Firmware\\D124";

			/// <inheritdoc />
			public BitmapResolver()
				: base(
					"D124CardFirmwareUpdate",
					AssignerRegularity.Base, AssignerRegularityHelper.Min(AssignerRegularity.Base), 0,
					DisplayAs.ProgressPopup, null, InputValidity.Valid)
			{
			}

			protected override void Input(ValueEventArgs e)
			{
				Source.TraceEvent(TraceEventType.Information, 0, $"User requested D124 card firmware export.");

				LoadControl(true, "Beginning D124 firmware export");

				// Only the first removable drive is used; with none present the popup reports
				// failure and nothing is copied.
				var removableUsb = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
				if (removableUsb == null)
				{
					LoadControl(false, "Could not find a removable drive to export to");
					return;
				}


				try
				{
					// Ensure we have a relatives FPGA folder
					var firmware = Path.Combine(removableUsb.Name, SystemFilePaths.ProductExportRootDirName, PriroraFpga124Folder);
					if (!Directory.Exists(firmware))
					{
						Directory.CreateDirectory(firmware);
					}

					// The source is the .pof file in the Firmware124 folder beside the executable.
					var updateFileSrc = Path.Combine(ProcessUtil.ExecutableDirectory, FilenameBase, FullPathName);
					var updateFileDest = Path.Combine(firmware, FullPathName);


					// File.Copy without overwrite throws if the destination exists, so any earlier
					// copy is deleted first.
					if (File.Exists(updateFileDest))
					{
						File.Delete(updateFileDest);
					}

					File.Copy(updateFileSrc, updateFileDest);

					LoadControl(false, "Firmware export finished", 100);
				}
				catch (Exception ex)
				{
					LoadControl(false, "Firmware export failed", 0);
					Source.TraceEvent(TraceEventType.Error, 0, $"Could not export firmware with {ex}");
					

				}
			}

			/// <summary>
			/// Sends a progress popup state: status is true only for the opening message and false
			/// for every final message.
			/// </summary>
			private void LoadControl(bool status, string notice, int value = 0)
			{
				SendToDisplays(new ProgressPopupValueEventArgs(status, notice, value));
			}
		}

		private const string FilenameBase = "Firmware124";
		private const string FullPathName = FilenameBase + ".pof";
		private const string VersionFilename = FilenameBase + "_version.txt";
		private static readonly SeverityTraceSource Source = new SeverityTraceSource("D124CardFirmwareUpdater", SourceLevels.Information);

		private const int CardCount = 6;
		/// <summary>
		/// Static, so the null check in the constructor creates one export function for the whole
		/// process.
		/// </summary>
		private static BitmapResolver updater;
		private readonly ImageOptions[] currentPanels = new ImageOptions[CardCount];

		/// <summary>
		/// Zero means the version file was unavailable, unreadable or missing its version line.
		/// </summary>
		private readonly uint required;
		private readonly string outputToken;

		public PluginConverter(Connection diffItem)
		{
			// load the required version
			required = FindAspect();
			
			outputToken = diffItem.DisplayName; // have a cheeky shortcut to the display name to make construction of the version data a little shorter.
			
			foreach (var card in Enumerable.Range(0, CardCount))
			{
				// Each card's display uses the connection's DspRedundancyRank as its id prefix and
				// the card number 0 to 5 as its path.
				currentPanels[card] = new ImageOptions(diffItem.DspRedundancyRank.ToString(), card, this);
			}

			if (updater == null)
			{
				updater = new BitmapResolver();
			}

			diffItem.AttachMenuItem(63, ViewMemory);
		}

		private void ViewMemory(PaneInfo info)
		{
			foreach (var panel in Enumerable.Range(0, CardCount))
			{
				// Exactly one value is read per card, so the message is consumed as six versions
				// in card order.
				var current = info.FindVector();

				// Order of checks: a missing required version wins, then a current version of 0
				// blanks the row, otherwise versions are compared; for example current 5 and
				// required 7 gives "Update required" with the button enabled.
				if (required == 0)
				{
					currentPanels[panel].QuoteSolution(current.ToString(), "", "Error: Missing update file", false);
				}
				else if (current == 0)
				{
					// Blank
					currentPanels[panel].FormatControl();
				}
				else
				{
					var msg = current != required ? $"Update required (refer to install notes)" : $"Up to date";
					var btn = current != required;

					currentPanels[panel].QuoteSolution(current.ToString(), required.ToString(), msg, btn);
				}
			}

		}

		/// <summary>
		/// Returns the number on the second line of the Firmware124 version file, discarding the
		/// first line; it returns 0 when update files are not accessible, the file has no second
		/// line, or reading or parsing fails.
		/// </summary>
		private static uint FindAspect()
		{
			var result = 0U;

			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				string versionPath = Path.Combine(ProcessUtil.ExecutableDirectory, FilenameBase, VersionFilename);
				try
				{
					using (var sr = new StreamReader(versionPath))
					{
						sr.ReadLine(); // Discard assembly lines
						var line = sr.ReadLine(); // Required version
						if (line != null)
						{
							// uint.Parse throws on text that is not a plain unsigned number, and
							// the catch below turns that into 0.
							result = uint.Parse(line);
						}
					}
				}
				catch (Exception e)
				{
					Source.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", versionPath, e.Message);
					result = 0;
				}
			}

			return result;
		}
	}
}
