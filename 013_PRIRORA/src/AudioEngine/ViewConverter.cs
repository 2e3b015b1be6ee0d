/*
 * Handles the 051 external cards, which use two firmware variants. Each variant's required version
 * is read from its own version file at construction. One connector is kept per external card slot,
 * and each Blacklight status change goes to the connector for its port. MenuConverter publishes a
 * card's current and required versions to displays with an "Update" action.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.Tracing;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	internal class ViewConverter
	{
		/// <summary>
		/// Static, so every reader sees the values from the last ViewConverter that was built.
		/// </summary>
		private static uint requiredVersion051;
		private static uint requiredVersion051Twin;

		public const string currentPath = "Firmware051";
		public const string currentWindow = "Firmware051_version.txt";
		public const string parentNames = "Firmware051Twin";
		public const string versionSet = "Firmware051Twin_version.txt";
		public const string wrapperToken = "Firmware051.cdf";
		public const string rootWindow = "Firmware051Twin.cdf";
		private readonly ConnectionLayout[] cards;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("External051CardFirmwareController");

		public ViewConverter(DialogDesigner deviceMonitor)
		{
			RequiredVersion051 = ReadRequiredVersion(Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, currentPath, currentWindow));
			// The Twin version comes from its own folder and file, read the same way as the
			// standard one.
			RequiredVersion051Twin = ReadRequiredVersion(Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, parentNames, versionSet));

			int cardCount = AssignerRegularityHelper.NumRegulars(AssignerRegularity.ExternalCard);
			cards = new ConnectionLayout[cardCount];

			for (int i = 0; i < cardCount; i++)
			{
				cards[i] = new ConnectionLayout(i);
			}

			deviceMonitor.BlacklightDeviceStatusChanged += OnBlacklightDeviceStatusChanged;
		}

		public static uint RequiredVersion051
		{
			get
			{
				return requiredVersion051;
			}
			private set
			{
				requiredVersion051 = value;
			}
		}

		public static uint RequiredVersion051Twin
		{
			get
			{
				return requiredVersion051Twin;
			}
			private set
			{
				requiredVersion051Twin = value;
			}
		}

		internal void ViewMemory()
		{
			// Calls ExtractDrive on each card connector in slot order.
			ConnectionLayout[] array = cards;
			foreach (ConnectionLayout connectionLayout in array)
			{
				connectionLayout.ExtractDrive();
			}
		}

		private void OnBlacklightDeviceStatusChanged(object sender, BlacklightDeviceStatusEventArgs e)
		{
			int blacklightPortIndex = e.BlacklightDeviceStatus.BlacklightPortIndex;
			// Port indexes beyond the slot count are logged and ignored, not sent to any
			// connector.
			if (blacklightPortIndex < cards.Length)
			{
				cards[blacklightPortIndex].ConnectDevice(e.BlacklightDeviceStatus);
			}
			else
			{
				trace.TraceEvent(TraceEventType.Error, 0, "External051CardFirmwareController - blacklight port index {0} out of range", blacklightPortIndex);
			}
		}

		/// <summary>
		/// Skips the first line and parses the second. A missing line, update-file access being
		/// off, or any read or parse error leaves the result at 0.
		/// </summary>
		private static uint ReadRequiredVersion(string versionFilePath)
		{
			uint result = 0u;
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				try
				{
					using (StreamReader streamReader = new StreamReader(versionFilePath))
					{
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
				}
			}
			return result;
		}
	}
	internal sealed class MenuConverter : AssignerFunction
	{
		/// <summary>
		/// The card's CardIndex goes in as the extra index. Two cards on the same port therefore
		/// publish as separate functions.
		/// </summary>
		public MenuConverter(SolutionResolver card)
			: base("External051CardVersionData", AssignerRegularity.ExternalCard, AssignerRegularityHelper.ToRegular(AssignerRegularity.ExternalCard, card.BlacklightPortIndex), (int)card.CardIndex, DisplayAs.ExternalCardFirmwareVersion, null, InputValidity.Invalid)
		{
		}

		public void DisposeConnection()
		{
			// Current version 0 publishes an empty list, so this status text is never shown.
			QuoteSolution("", 0u, 0u, "Error: No current version", false);
		}

		public void QuoteSolution(string name, uint currentVersion, uint requiredVersion, string status, bool actionEnabled)
		{
			string requiredVersionText = requiredVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// A required version of 0 is treated as unknown and shown as a blank field.
			if (requiredVersion == 0)
			{
				requiredVersionText = "";
			}
			VersionListValueEventArgs valueEventArgs;
			string currentVersionText = currentVersion.ToString(System.Globalization.CultureInfo.InvariantCulture);
			// Only a positive current version produces an entry. A card reporting 0 shows as an
			// empty list.
			if (currentVersion > 0)
			{
				valueEventArgs = new VersionListValueEventArgs(new VersionData[] { new VersionData(name, currentVersionText, requiredVersionText, status, actionEnabled, "Update", 0, 0, 0, null) });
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
