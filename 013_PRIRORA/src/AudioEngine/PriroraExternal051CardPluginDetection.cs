/*
 * Tracks the firmware state of the external 051 cards behind one blacklight port. ConnectionLayout
 * creates two SolutionResolver objects, for card indexes 1 and 2, and passes every device status
 * to both or resets both. Each resolver owns an update trigger (NodeEditor) and a status display
 * (MenuConverter); on a status it picks the firmware file and required version from the device
 * type and reports current against required. When the user presses update, NodeEditor passes the
 * resolver's latest file path and versions to External051CardFirmwareUpdater.DoUpdate.
 */
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace AudioEngine
{
	// Wrapper class to separate out the lifetime of the AssignerFunctions
	internal class SolutionResolver
	{
		/// <summary>
		/// Every status change for this card goes through this display, either as a version row or
		/// through DisposeConnection.
		/// </summary>
		private readonly MenuConverter friendlyParser;

		/// <summary>
		/// Set only when ViewMemory sees a handled concentrator type, and read by NodeEditor when
		/// the user asks for an update.
		/// </summary>
		private string fullpathname;
		public string FullFilePath
		{
			get => fullpathname;
			private set => fullpathname = value;
		}
		private uint currentVersion;
		public uint CurrentVersion
		{
			get => currentVersion;
			private set => currentVersion = value;
		}

		/// <summary>
		/// Required version for the current device type; ResolveDevice is given the same value for
		/// its comparison.
		/// </summary>
		private uint requiredVersion;
		public uint RequiredVersion
		{
			get => requiredVersion;
			private set => requiredVersion = value;
		}

		private static readonly SeverityTraceSource Source = new SeverityTraceSource("External051Card");
		private readonly int blacklightPortIndex;
		public int BlacklightPortIndex => blacklightPortIndex;

		private readonly ConnectionLayout.BitmapEditor cardIndex;
		public ConnectionLayout.BitmapEditor CardIndex => cardIndex;       // 1-based Card Index

		public SolutionResolver(int id, ConnectionLayout.BitmapEditor index)
		{
			blacklightPortIndex = id;
			cardIndex = index;
			// The NodeEditor is not stored here; it keeps its own reference to this resolver and
			// reads its properties when input arrives.
			new NodeEditor(this);
			friendlyParser = new MenuConverter(this);
			// Called last, once friendlyParser exists, so the display goes through
			// DisposeConnection before any device status arrives.
			RegisterAddin();
		}

		/// <summary>
		/// Stores the current version, then shows one of three rows: an error when required is 0,
		/// "Up to date" when they match, or an enabled update button otherwise, e.g. current 3 with
		/// required 4.
		/// </summary>
		public void ResolveDevice(string displayString, uint current, uint required)
		{
			CurrentVersion = current;
			if (required == 0)
			{
				friendlyParser.QuoteSolution(displayString, CurrentVersion, required, "Error: Missing update file", false);
				return;
			}

			if (CurrentVersion == required)
			{
				friendlyParser.QuoteSolution(displayString, CurrentVersion, required, "Up to date", false);
				return;
			}

			friendlyParser.QuoteSolution(displayString, CurrentVersion, required, "Press and hold button to start update (refer to install notes)", true);
		}

		internal void RegisterAddin()
		{
			friendlyParser.DisposeConnection();
		}

		public void ViewMemory(BlacklightDeviceStatus blacklightDeviceStatus)
		{
			// A status with no device type is logged and resets this card, the same as an
			// unhandled type.
			if (blacklightDeviceStatus.DeviceType != null)
			{
				switch (blacklightDeviceStatus.DeviceType.Value)
				{
					case BlacklightDeviceType.None:
						RegisterAddin();
						break;

					// The 1x1 concentrator reports one version: card index 1 shows LowerVer and
					// card index 2 is reset.
					case BlacklightDeviceType.ExternalMadiConcentrator1x1:
						FullFilePath = Path.Combine(ProcessUtil.ExecutableDirectory, "Firmware051", "Firmware051.cdf");
						RequiredVersion = ViewConverter.RequiredVersion051;
						switch (CardIndex)
						{
							case ConnectionLayout.BitmapEditor.valuesDisposed:
								ResolveDevice($"BLII/MADI Concentrator 051 Card {BlacklightPortIndex}", blacklightDeviceStatus.LowerVer, RequiredVersion);
								break;
							case ConnectionLayout.BitmapEditor.currentPath:
								RegisterAddin();
								break;
						}
						break;

					// The 1x2 concentrator reports two versions: index 1 shows LowerVer with
					// suffix "a" and index 2 shows UpperVer with suffix "b", e.g. "Card 3a" and
					// "Card 3b" on port 3.
					case BlacklightDeviceType.ExternalMadiConcentrator1x2:
						FullFilePath = Path.Combine(ProcessUtil.ExecutableDirectory, "Firmware051Twin", "Firmware051Twin.cdf");
						RequiredVersion = ViewConverter.RequiredVersion051Twin;
						switch (CardIndex)
						{
							case ConnectionLayout.BitmapEditor.valuesDisposed:
								ResolveDevice($"BLII/MADI Concentrator 051 Card {BlacklightPortIndex}a", blacklightDeviceStatus.LowerVer, RequiredVersion);
								break;
							case ConnectionLayout.BitmapEditor.currentPath:
								ResolveDevice($"BLII/MADI Concentrator 051 Card {BlacklightPortIndex}b", blacklightDeviceStatus.UpperVer, RequiredVersion);
								break;
						}
						break;

					default:
						Source.TraceEvent(TraceEventType.Information, 0, $"SetDeviceType - ResetCurrentVersion as we don't handle {blacklightDeviceStatus.DeviceType}");
						RegisterAddin();
						break;
				}
			}
			else
			{
				Source.TraceEvent(TraceEventType.Information, 0, $"SetDeviceType - ResetCurrentVersion as we don't handle {blacklightDeviceStatus.DeviceType}");
				RegisterAddin();
			}
		}
	}

	/// <summary>
	/// This class deals with management and detection of card firmware.
	/// </summary>
	internal class ConnectionLayout
	{
		// Internal integer index of the blacklight port, 1-based
		private int blacklightPort;

		/// <summary>
		/// Two entries, card index 1 first and card index 2 second.
		/// </summary>
		internal SolutionResolver[] solutionResolver;

		// Constructor
		public ConnectionLayout(int blacklight_port)
		{
			BlacklightPortIndex = blacklight_port;
			solutionResolver = new[]{ new SolutionResolver(BlacklightPortIndex, BitmapEditor.valuesDisposed), 
				new SolutionResolver(BlacklightPortIndex, BitmapEditor.currentPath) };
		}

		public int BlacklightPortIndex
		{
			get => blacklightPort;
			private set => blacklightPort = value;
		}

		/// <summary>
		/// Each resolver gets the same status and keeps only the part for its own card index.
		/// </summary>
		public void ConnectDevice(BlacklightDeviceStatus blacklightDeviceStatus)
		{
			foreach (var cardDetection in solutionResolver)
			{
				cardDetection.ViewMemory(blacklightDeviceStatus);
			}
		}

		/// <summary>
		/// Resets the display of both cards through RegisterAddin.
		/// </summary>
		internal void ExtractDrive()
		{
			foreach (var detection in solutionResolver)
			{
				detection.RegisterAddin();
			}
		}

		/// <summary>
		/// Values 1 and 2 are cast to int for the NodeEditor path and the card index passed to
		/// DoUpdate.
		/// </summary>
		internal enum BitmapEditor
		{
			valuesDisposed = 1,
			currentPath = 2
		}
	}

	/// <summary>
	/// Update trigger registered under the External regularity for the card's port, with the
	/// 1-based card index as its path.
	/// </summary>
	sealed class NodeEditor : AssignerFunction
	{
		private static readonly SeverityTraceSource Source = new SeverityTraceSource("External051CardUpdateFunction", SourceLevels.Information);
		private readonly SolutionResolver colorCollection;

		public NodeEditor(SolutionResolver detection) : base(
			"External051CardFirmwareUpdate",
			AssignerRegularity.External, AssignerRegularityHelper.ToRegular(AssignerRegularity.External, detection.BlacklightPortIndex), (int)detection.CardIndex,
			DisplayAs.ProgressPopup, null, InputValidity.Valid)
		{
			colorCollection = detection;
		}

		protected override void Input(ValueEventArgs e)
		{
			Source.TraceEvent(TraceEventType.Information, 0, "User requested external 051 card firmware update.");

			// Version and path values are read at press time, so they reflect the most recent
			// status; a false return is only logged as a busy updater.
			if (!External051CardFirmwareUpdater.DoUpdate(LoadControl, (int) colorCollection.CardIndex, colorCollection.FullFilePath,
				colorCollection.CurrentVersion, colorCollection.RequiredVersion))
			{
				Source.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
			}
		}

		/// <summary>
		/// Passed to DoUpdate as its progress callback, so updater progress reaches this function's
		/// popup displays.
		/// </summary>
		private void LoadControl(bool status, string notice, int value = 0)
		{
			SendToDisplays(new ProgressPopupValueEventArgs(status, notice, value));
		}
	}
}
