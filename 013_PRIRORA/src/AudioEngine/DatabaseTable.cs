/*
 * Handles the 151 external cards. It reads the required firmware version from a file once, keeps
 * one connector per external card slot, and sends Blacklight device status changes to the
 * connector whose index matches the port. DatabaseLayout copies the firmware files for the product
 * family to a removable drive and reports progress in a popup. PaneTable publishes a card's
 * current and required versions as a one-entry list, or as an empty list when there is no current
 * version.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	internal class DatabaseTable
	{
		/// <summary>
		/// Static, so the value read by the last DatabaseTable built is the one every reader sees.
		/// </summary>
		private static uint requiredVersion;

		public const string currentPath = "Firmware151";

		public const string currentWindow = "Firmware151_version.txt";

		public const string parentNames = "Firmware151.pof";

		public const string versionSet = "DanteSoftware151_Live_BLIIBridge_version.txt";

		public const string wrapperToken = "DanteSoftware151_Live_BLIIBridge.dnt";

		public const string rootWindow = "DanteSoftware151_Live_XLightBridge_version.txt";

		public const string outputToken = "DanteSoftware151_Live_XLightBridge.dnt";

		public const string queryEnabled = "DanteSoftware151_SysT_NonSRC_version.txt";

		public const string dataInstance = "DanteSoftware151_SysT_NonSRC.dnt";

		public const string cancelHeader = "DanteSoftware151_SysT_SRC_version.txt";

		public const string nameCount = "DanteSoftware151_SysT_SRC.dnt";

		private readonly External051CardConnector[] cards;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("External151CardFirmwareController", SourceLevels.Verbose);

		public DatabaseTable(DialogDesigner deviceMonitor)
		{
			RequiredVersion = ReadRequiredVersion();
			// One connector is built for every external card slot, whether a card is fitted or
			// not. Status events then find their connector by index.
			int cardCount = AssignerRegularityHelper.NumRegulars(AssignerRegularity.ExternalCard);
			cards = new External051CardConnector[cardCount];
			for (int i = 0; i < cardCount; i++)
			{
				cards[i] = new External051CardConnector(i);
			}
			deviceMonitor.BlacklightDeviceStatusChanged += OnBlacklightDeviceStatusChanged;
		}

		public static uint RequiredVersion
		{
			get
			{
				return requiredVersion;
			}
			private set
			{
				requiredVersion = value;
			}
		}

		private void OnBlacklightDeviceStatusChanged(object sender, BlacklightDeviceStatusEventArgs e)
		{
			BlacklightDeviceStatus blacklightDeviceStatus = e.BlacklightDeviceStatus;
			int blacklightPortIndex = blacklightDeviceStatus.BlacklightPortIndex;
			// Port indexes at or beyond the slot count are logged and dropped. With 2 slots, index
			// 2 is rejected.
			if (blacklightPortIndex < cards.Length)
			{
				cards[blacklightPortIndex].ConnectNetwork(blacklightDeviceStatus);
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "External151CardFirmwareController - blacklight card index {0} out of range", blacklightPortIndex);
			}
		}

		/// <summary>
		/// Returns 0 when update-file access is off, when the file has no second line, or when
		/// reading or parsing fails. Callers cannot tell these cases from each other.
		/// </summary>
		private static uint ReadRequiredVersion()
		{
			uint result = 0u;
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				string versionFilePath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, currentPath, currentWindow);
				try
				{
					using (StreamReader streamReader = new StreamReader(versionFilePath))
					{
						// The first line is skipped, and only the second line is parsed, as an
						// unsigned integer. A second line of "27" gives 27.
						streamReader.ReadLine();
						string line = streamReader.ReadLine();
						if (line != null)
						{
							result = uint.Parse(line);
						}
					}
				}
				catch (Exception ex)
				{
					trace.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", versionFilePath, ex.Message);
					result = 0u;
				}
			}
			return result;
		}

		internal void UpdateProcess()
		{
			// Calls OpenSolution on each card connector in slot order.
			External051CardConnector[] array = cards;
			foreach (External051CardConnector domainEditor in array)
			{
				domainEditor.OpenSolution();
			}
		}
	}

	internal class DatabaseLayout : AssignerFunction
	{
		private const string exportSubDirectory = "Firmware\\D151";

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("External151CardUpdateFunction", SourceLevels.Information);

		public DatabaseLayout(External051CardConnector card)
			: base("External151CardFirmwareUpdate", AssignerRegularity.ExternalCard, AssignerRegularityHelper.ToRegular(AssignerRegularity.ExternalCard, card.BlacklightPortIndex), 0, DisplayAs.External151FirmwareUpdate, null, InputValidity.Valid)
		{
		}

		protected override void Input(ValueEventArgs e)
		{
			trace.TraceEvent(TraceEventType.Information, 0, "User requested D151 card firmware export.");
			ReportProgress(true, "Beginning D151 firmware export", 0);
			// Uses the first removable drive that DriveInfo reports. Without one, the export ends
			// before anything is written.
			DriveInfo driveInfo = Enumerable.FirstOrDefault(DriveInfo.GetDrives(), (DriveInfo drive) => drive.DriveType == DriveType.Removable);
			if (driveInfo == null)
			{
				ReportProgress(false, "Could not find a removable drive to export to", 0);
				return;
			}
			try
			{
				string exportDirectory = Path.Combine(driveInfo.Name, SystemFilePaths.ProductExportRootDirName, exportSubDirectory);
				if (!Directory.Exists(exportDirectory))
				{
					Directory.CreateDirectory(exportDirectory);
				}
				string[] fileNames;
				// The broadcast check comes first, so if both family flags are set, the broadcast
				// file set is exported.
				if (Options.Options.IsBroadcastFamily)
				{
					fileNames = new string[6] { "Firmware151.pof", "Firmware151_version.txt", "DanteSoftware151_SysT_NonSRC.dnt", "DanteSoftware151_SysT_NonSRC_version.txt", "DanteSoftware151_SysT_SRC.dnt", "DanteSoftware151_SysT_SRC_version.txt" };
				}
				else if (Options.Options.IsLiveFamily)
				{
					// These names are the same as the Live constants in DatabaseTable and must
					// stay in step with them.
					fileNames = new string[6] { "Firmware151.pof", "Firmware151_version.txt", "DanteSoftware151_Live_BLIIBridge.dnt", "DanteSoftware151_Live_BLIIBridge_version.txt", "DanteSoftware151_Live_XLightBridge.dnt", "DanteSoftware151_Live_XLightBridge_version.txt" };
				}
				else
				{
					// A product in neither family copies nothing, yet still reports that the
					// export finished.
					fileNames = new string[0];
				}
				foreach (string fileName in fileNames)
				{
					string sourceFileName = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, "Firmware151", fileName);
					string destFileName = Path.Combine(exportDirectory, fileName);
					if (File.Exists(destFileName))
					{
						// File.Copy without overwrite throws if the target exists, so any earlier
						// export is deleted first.
						File.Delete(destFileName);
					}
					File.Copy(sourceFileName, destFileName);
				}
				ReportProgress(false, "Firmware export finished", 100);
			}
			catch (Exception ex)
			{
				// A failure on any file stops the loop. Files already copied stay on the drive.
				ReportProgress(false, "Firmware export failed", 0);
				trace.TraceEvent(TraceEventType.Error, 0, "Could not export firmware with {0}", ex);
			}
		}

		private void ReportProgress(bool showPopup, string message, int percent)
		{
			SendToDisplays(new ProgressPopupValueEventArgs(showPopup, message, percent));
		}
	}
	internal sealed class PaneTable : AssignerFunction
	{
		public PaneTable(External051CardConnector card)
			: base("External151CardVersionData", AssignerRegularity.ExternalCard, AssignerRegularityHelper.ToRegular(AssignerRegularity.ExternalCard, card.BlacklightPortIndex), 0, DisplayAs.ExternalCardFirmwareVersion, null, InputValidity.Invalid)
		{
		}

		internal void DisposeConnection()
		{
			// Sending current version 0 publishes an empty list, so the status text given here is
			// never shown.
			QuoteSolution("", 0u, 0u, "Error: No current version", false);
		}

		public void QuoteSolution(string name, uint currentVersion, uint requiredVersion, string status, bool actionEnabled)
		{
			string requiredVersionText = requiredVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// A required version of 0 means none was read, so it is shown as a blank field.
			if (requiredVersion == 0)
			{
				requiredVersionText = "";
			}
			VersionListValueEventArgs valueEventArgs;
			string currentVersionText = currentVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (currentVersion > 0)
			{
				// The one entry carries an "Export" action, enabled or not according to
				// actionEnabled.
				valueEventArgs = new VersionListValueEventArgs(new VersionData[] { new VersionData(name, currentVersionText, requiredVersionText, status, actionEnabled, "Export", 0, 0, 0, null) });
			}
			else
			{
				valueEventArgs = new VersionListValueEventArgs();
			}
			SendToDisplays(valueEventArgs);
		}

		protected override void Input(ValueEventArgs e)
		{
		}
	}
}
