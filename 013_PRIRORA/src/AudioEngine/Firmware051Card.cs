/*
 * Holds the assigner functions for each 051 card and the controller that feeds them. The
 * controller reads the required 051 and 051 Twin versions once, builds one connector per
 * Blacklight port and routes each device status to the connector for its port. Each card has an
 * update function and a version data function. When pressed, the update function hands the card's
 * current firmware path and versions to the updater. The version data function sends one version
 * row, or an empty list, to the displays.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace AudioEngine
{
	internal sealed class External051CardUpdateFunction : AssignerFunction
	{
		static readonly SeverityTraceSource Logger = new SeverityTraceSource("External051CardUpdateFunction", SourceLevels.Information);

		/// <summary>
		/// Each function is registered per port with the card position as its function index, so
		/// the lower and upper cards of a port get separate controls.
		/// </summary>
		public External051CardUpdateFunction(External051Card card) :
			base (
			"External051CardFirmwareUpdate",
			AssignerRegularity.BlacklightPort,
			AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, card.BlacklightPortIndex),
			(int)card.CardIndex,
			DisplayAs.MOMENTARY,
			null,
			InputValidity.ANY,
			OutputValidity.ANY,
			DisplayUnits.NO_UNITS,
			LedColourType.NONE,
			true)
		{		
			this.card = card;
		}

		protected override void Input(ValueEventArgs e)
		{
			Logger.TraceEvent(TraceEventType.Information, 0, "User requested external 051 card firmware update.");
			// The path and versions are read at press time, so they reflect the last device
			// status. A false return is only logged, and the request is dropped.
			if (!External051CardFirmwareUpdater.DoUpdate(ProgressCallback, (int)card.CardIndex, 
				card.FullFilePath, card.CurrentVersion, card.RequiredVersion))
			{
				Logger.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
			}
		}

		void ProgressCallback(bool running, string text, int percent)
		{
		    SendToDisplays(new ProgressPopupValueEventArgs(running, text, percent, null));
		}

		readonly External051Card card;
	}

	/// <summary>
	/// Reads the required 051 and 051 Twin versions once at construction and routes device status
	/// changes to one External051CardConnector per connector.
	/// </summary>
	internal class External051CardFirmwareController
	{
		#region Public Interface

		public External051CardFirmwareController(BlacklightStatusPushHandler streams)
		{
		    // Both required versions are static and are read before the event subscription, so
		    // External051Card.SetDeviceType sees the values from the files. A missing or
		    // unreadable file leaves 0, which the card shows as a missing update file.
		    RequiredVersion051 = ReadRequiredVersion(Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, UPDATE_FOLDER_NAME_051, VERSION_FILE_NAME_051));
		    RequiredVersion051Twin = ReadRequiredVersion(Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, UPDATE_FOLDER_NAME_051_TWIN, VERSION_FILE_NAME_051_TWIN));

		    int numCards = AssignerRegularityHelper.NumRegulars(AssignerRegularity.BlacklightPort);
			m_cards = new External051CardConnector[numCards];
			for (int cardIdx = 0; cardIdx < numCards; ++cardIdx)
			{
				m_cards[cardIdx] = new External051CardConnector(cardIdx);
			}

			streams.BlacklightDeviceStatusChanged += CardChanged;
		}

		public static uint RequiredVersion051 { get; private set; }
		public static uint RequiredVersion051Twin { get; private set; }

		internal void ResetCurrentVersions()
		{
			foreach (External051CardConnector card in m_cards)
			{
				card.ResetCurrentVersion();
			}
		}

		#endregion

		#region Implementation

		void CardChanged(object sender, BlacklightDeviceStatusEventArgs e)
		{
			BlacklightDeviceStatus bl = e.BlacklightDeviceStatus;
			int ind = bl.BlacklightPortIndex;

			// This method can be called with indices above those that we can support in some older hardware revisions
		    if (ind < m_cards.Length)
			{
		        m_cards[ind].SetDeviceType(bl);
			}
			else
			{
				Logger.TraceEvent(TraceEventType.Error, 0, "External051CardFirmwareController - blacklight port index {0} out of range", ind);
			}
		}

		#endregion

		#region Constants

		public const string UPDATE_FOLDER_NAME_051 = "Firmware051";
		public const string VERSION_FILE_NAME_051 = "Firmware051_version.txt";
		public const string UPDATE_FOLDER_NAME_051_TWIN = "Firmware051Twin";
		public const string VERSION_FILE_NAME_051_TWIN = "Firmware051Twin_version.txt";
		public const string FILE_NAME_051 = "Firmware051.cdf";
		public const string FILE_NAME_051_TWIN = "Firmware051Twin.cdf";

		static readonly SeverityTraceSource Logger = new SeverityTraceSource("External051CardFirmwareController");

		/// <summary>
		/// Uses the same format as the 151 reader: the first line is skipped and the second parsed,
		/// e.g. a second line of 310 gives 310. Any failure is logged and the method returns 0.
		/// </summary>
		static uint ReadRequiredVersion(string fileName)
		{
			uint version = 0;
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				try
				{
					using (StreamReader file = new StreamReader(fileName))
					{
						file.ReadLine(); // skip the first line
						string line = file.ReadLine();
						if (line != null)
						{
							version = uint.Parse(line);
						}
					}
				}
				catch (Exception ex)
				{
					Logger.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", fileName, ex.Message);
				}
			}
			return version;
		}

		#endregion

		#region Variable Data

		readonly External051CardConnector[] m_cards;

		#endregion
	}

	internal sealed class External051CardVersionDataFunction : AssignerFunction
	{
		public External051CardVersionDataFunction(External051Card card) :
			base(
			"External051CardVersionData",
			AssignerRegularity.BlacklightPort,
			AssignerRegularityHelper.ToRegular(AssignerRegularity.BlacklightPort, card.BlacklightPortIndex),
			(int)card.CardIndex,
			DisplayAs.VERSION_LIST,
			null,
			InputValidity.NONE,
			OutputValidity.ANY,
			DisplayUnits.NO_UNITS,
			LedColourType.NONE,
			true)
		{
		}

		/// <summary>
		/// Sending a current version of 0 produces an empty list, so a reset removes the row
		/// instead of showing this error text.
		/// </summary>
		public void ResetCurrentVersion()
		{
			SendVersionData("", 0, 0, "Error: No current version", false);
		}

		/// <summary>
		/// A required version of 0 is shown as an empty string. A row is sent only when
		/// currentVersion is above 0, e.g. (path, 7, 0) gives a row with current 7 and a blank
		/// required version.
		/// </summary>
		public void SendVersionData(string path, uint currentVersion, uint requiredVersion, string versionInfo, bool updateAvailable)
		{
			string requiredVersionString = requiredVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (requiredVersion == 0)
			{
				requiredVersionString = "";
			}

			VersionListValueEventArgs args;
			string versionString = currentVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			if (currentVersion > 0)
			{
			    args = new VersionListValueEventArgs(new[] { new VersionData(path, versionString, requiredVersionString,
			        versionInfo, updateAvailable, "Update", 0, 0, 0, null) });
			}
			else
			{
			    args = new VersionListValueEventArgs();
			}
			SendToDisplays(args);
		}

		/// <summary>
		/// The function accepts no input (InputValidity.NONE), so this method does nothing.
		/// </summary>
		protected override void Input(ValueEventArgs e)
		{
		}
	}
}
