using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.UsbBlaster;
using PRIRORA.IODevice.Memory;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	//#########################################################################
	//#########################################################################

	internal sealed class CommandOptions : DspSoundCardFirmwareUpdater
	{
		/// <summary>
		///     Trace source for this module.
		/// </summary>
		private static readonly SeverityTraceSource traceSource =
			new SeverityTraceSource("Dsp020CardFirmwareUpdater", SourceLevels.Verbose);

		/// <summary>
		///     The current firmware subdirectory
		/// </summary>
		private const string FirmwareSubdirectory = "MadiMaxFirmware";

		/// <summary>
		///     The filenames of the current firmware compiled files
		/// </summary>
		private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> firmwareFileNames =
			new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>
			{
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev4_020, "MADIMax.cdf"
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_Tempest,
					"MADIMax_5CGXFC9E7F31C8N.cdf"
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_PRIRORAConsoleConnection,
					"MADIMax_5CGXFC9E7F31C8N.cdf"
					}
			};

		/// <summary>
		///     The filenames of the required firmware version files
		/// </summary>
		private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> versionFileNames
			= new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>
			{
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev4_020, "MADIMax_version.txt"
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_Tempest,
					"MADIMax_version_5CGXFC9E7F31C8N.txt"
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_PRIRORAConsoleConnection,
					"MADIMax_version_5CGXFC9E7F31C8N.txt"
					}
			};

		/// <summary>
		///     The firmware devices expected to be found in the JTAG chain
		/// </summary>
		private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, List<string[]>>
			expectedJtagDevices = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, List<string[]>>
			{
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev4_020, new List<string[]>
					{
						new[] {"EP4CGX75", "5M1270Z/EPM1270"},
						new[] {"EP4CGX50", "5M1270Z/EPM1270"},
				}
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_Tempest, new List<string[]>
					{
						new[] {"5CGTFD9(A5|C5|D5|E5)/..", "5M1270Z/EPM1270"},
					}
					},
				{
					ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Rev5_PRIRORAConsoleConnection,
					new List<string[]>
					{
						new[] {"5CGTFD9(A5|C5|D5|E5)/..", "5M1270Z/EPM1270"},
					}
					}
			};

		/// <summary>
		///     RequiredVersion version defined in text file found in firmware directory
		/// </summary>
		private uint requiredVersion;

		/// <summary>
		///     The future share folder attached to the console to display the update status
		/// </summary>
		private readonly VersionDisplay versionDisplay;

		/// <summary>
		///     The future share folder attached to the console to send firmware update command
		/// </summary>
		private readonly FirmwareUpdateFunction updateFunction;

		/// <summary>
		///     Name of the DSP node used for debug purposes
		/// </summary>
		private readonly string dspDisplayName;

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="uniqueName">unique name of DSP node item</param>
		/// <param name="dspDisplayName">name of the DSP used for debug purposes</param>
		public CommandOptions(string uniqueName, string dspDisplayName)
		{
			this.dspDisplayName = dspDisplayName;

			// The state starts the same way as after AttachToolbox, so the display shows an error
			// until ListEmulator is called with a supported variant.
			HardwareVariant = default(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant);
			CurrentVersion = 0;
			RequiredVersion = 0;

			versionDisplay = new VersionDisplay(uniqueName, this);
			versionDisplay.UpdateVersions(string.Empty, string.Empty, "Error: Not connected", false);

			updateFunction = new FirmwareUpdateFunction(uniqueName, this);
		}

		/// <summary>
		///     Set/Get expected firmware version defined in text file found in firmware directory
		/// </summary>
		private uint RequiredVersion
		{
			get => requiredVersion;
			set => requiredVersion = value;
		}

		/// <summary>
		///     Get name of the DSP used for debug purposes
		/// </summary>
		private string DspDisplayName => dspDisplayName;

		/// <summary>
		///     Set the new hardware variant and current version, and new required version
		/// </summary>
		/// <param name="hardwareVariant">new hardware variant</param>
		/// <param name="newCurrentVersion">new build number</param>
		internal override void ListEmulator(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant hardwareVariant,
				uint newCurrentVersion)
		{
			HardwareVariant = hardwareVariant;
			CurrentVersion = newCurrentVersion;
			// RequiredVersion is cleared before the checks, so an early return never leaves an old
			// required version paired with the new variant.
			RequiredVersion = 0;

			if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(hardwareVariant))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
					DspDisplayName + " unsupported sound card hardware variant: " +
					HardwareVariant.ToDescription());
				versionDisplay.UpdateVersions(string.Empty, string.Empty, "Error: No current version", false);
				return;
			}

			// RequiredVersion is read again from disk each time the card reports, so a changed
			// version file is picked up without a restart.
			RequiredVersion = ReadRequiredVersion();

			if (RequiredVersion == 0)
			{
				versionDisplay.UpdateVersions(string.Empty, string.Empty, "Error: Missing update file", false);
				return;
			}

			// A current version of 0 or 1 from the card counts as missing. Only 0 is rejected
			// again later in UpdateFirmware.
			if ((CurrentVersion == 0) || (CurrentVersion == 1))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
					DspDisplayName + " 020 card firmware current version is missing: " + CurrentVersion);
				versionDisplay.UpdateVersions(string.Empty, string.Empty, "Error: No current version", false);
				return;
			}

			var current = CurrentVersion.ToString(CultureInfo.InvariantCulture);
			var required = RequiredVersion.ToString(CultureInfo.InvariantCulture);

			// The update button is lit whenever the versions differ, including when the card holds
			// a newer build than the one required.
			if (CurrentVersion == RequiredVersion)
			{
				versionDisplay.UpdateVersions(current, required, "Up to date", false);
			}
			else
			{
				versionDisplay.UpdateVersions(current, required,
					"Press and hold button to start update (refer to install notes)", true);
			}
		}

		/// <summary>
		///     Module failed to attach to toolbox so display a connection failed message
		/// </summary>
		internal override void AttachToolbox()
		{
			// All versions are reset, so an update requested while the connection is down fails
			// the version check in UpdateFirmware.
			HardwareVariant = default(ConsoleHardwareConfiguration.DspSoundCardHardwareVariant);
			CurrentVersion = 0;
			RequiredVersion = 0;

			versionDisplay.UpdateVersions(string.Empty, string.Empty, "Error: Connection lost", false);
		}

		/// <summary>
		///     Read expected firmware version for the current hardware variant
		/// </summary>
		private uint ReadRequiredVersion()
		{
			const uint invalidVersion = 0;

			if (!PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				return invalidVersion;
			}

			if (!versionFileNames.TryGetValue(HardwareVariant, out var menuLabel))
			{
				traceSource.TraceEvent(TraceEventType.Error, 0,
					DspDisplayName + " unsupported sound card hardware variant: " +
					HardwareVariant.ToDescription());
				return invalidVersion;
			}

			var stripPool =
				Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, FirmwareSubdirectory, menuLabel);

			try
			{
				using (var sr = new StreamReader(stripPool))
				{
					// The first line of the version file is skipped. Only the second line holds
					// the version number, and it must parse as an unsigned integer. A missing
					// second line, or a parse failure, gives 0.
					sr.ReadLine();
					var versionData = sr.ReadLine();

					if (versionData != null)
					{
						return uint.Parse(versionData);
					}
				}
			}
			catch (Exception x)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "ReadRequiredVersions: file '{0}' failed with '{1}'",
					stripPool, x.Message);
			}

			// 0 is the "no required version" value. ListEmulator shows "Missing update file" for
			// it, and UpdateFirmware refuses to program when it is 0.
			return invalidVersion;
		}

		/// <summary>
		///     This class holds together all the displays of the DSP hardware version and required version number
		/// </summary>
		private sealed class VersionDisplay : AssignerFunction
		{
			/// <summary>
			///     Handle for this module
			/// </summary>
			private readonly CommandOptions firmwareUpdater;

			/// <summary>
			///     Constructor
			/// </summary>
			public VersionDisplay(string uniqueName, CommandOptions firmwareUpdater)
				: base(uniqueName + "Dsp020CardVersionData",
						  AssignerRegularity.Master, 0, 0,
						  DisplayAs.TextStatusWithButton, null, InputValidity.Contiguous,
						  OutputValidity.Singular, DisplayUnits.Decimalised, LedColourType.Green, true)
			{
				this.firmwareUpdater = firmwareUpdater;
			}

			/// <summary>
			///     Get function handle for this module
			/// </summary>
			private CommandOptions FirmwareUpdater => firmwareUpdater;

			/// <summary>
			///     Update the display with a new set of versions
			/// </summary>
			/// <param name="current">new current version</param>
			/// <param name="required">new required version</param>
			/// <param name="status">new status</param>
			/// <param name="isLit">toggle the blinking of the update button</param>
			public void UpdateVersions(string current, string required, string status, bool isLit)
			{
				// The display always receives exactly one entry, labelled with the DSP name and
				// the hardware variant, followed by "Card".
				var versionDataItems = new VersionData[1];
				versionDataItems[0] =
					new VersionData(FirmwareUpdater.DspDisplayName + " " +
											FirmwareUpdater.HardwareVariant.ToDescription() + " Card", current,
						required, status, isLit, "Update");

				var eventArgs = new VersionListValueEventArgs(versionDataItems);

				SendToDisplays(eventArgs);
			}

			/// <summary>
			///     Virtual function called when message received from display
			/// </summary>
			/// <param name="e">event params from display</param>
			protected override void Input(ValueEventArgs e)
			{
				// Not expecting input here
			}
		}

		/// <summary>
		///     This class provides the interface between the DSP node and the future share folder
		/// </summary>
		private sealed class FirmwareUpdateFunction : AssignerFunction
		{
			/// <summary>
			///     Handle for this module
			/// </summary>
			private readonly CommandOptions firmwareUpdater;

			/// <summary>
			///     Constructor
			/// </summary>
			public FirmwareUpdateFunction(string uniqueName, CommandOptions firmwareUpdater)
				: base(uniqueName + "Dsp020CardFirmwareUpdate", AssignerRegularity.Master, 0, 0,
						  DisplayAs.ConfirmationBarButton, null, InputValidity.Timed, OutputValidity.Singular,
						  DisplayUnits.Decimalised, LedColourType.Green, true)
			{
				this.firmwareUpdater = firmwareUpdater;
			}

			/// <summary>
			///     Get function handle for this module
			/// </summary>
			private CommandOptions FirmwareUpdater => firmwareUpdater;

			/// <summary>
			///     Derived function to handle the de-assertion of the future share folder button.
			/// </summary>
			/// <param name="e">smart button index</param>
			protected override void Input(ValueEventArgs e)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0,
					"User requested {0} {1} card firmware update.", FirmwareUpdater.DspDisplayName,
					FirmwareUpdater.HardwareVariant.ToDescription());

				// Only one update may run at a time: the shared flag moves from 0 to 1 here and
				// back in the finally block of UpdateFirmware. If a second button press comes
				// while the flag is 1, it is ignored with a warning and no thread is started.
				if (Interlocked.CompareExchange(ref ActionOptions.valuesDisposed, 1, 0) == 0)
				{
					var eventsThread = new Thread(UpdateFirmware)
					{
						IsBackground = true,
						Name = "Internal " + FirmwareUpdater.DspDisplayName + " 020 Card Firmware Update"
					};
					// The versions and hardware variant are copied into a FirmwareUpdateData
					// snapshot, so a later ListEmulator or AttachToolbox that resets the updater's
					// fields cannot change what the running update uses.
					eventsThread.Start(new FirmwareUpdateData
					{
						DspDisplayName = FirmwareUpdater.DspDisplayName,
						HardwareVariant = FirmwareUpdater.HardwareVariant,
						CurrentVersion = FirmwareUpdater.CurrentVersion,
						RequiredVersion = FirmwareUpdater.RequiredVersion
						});
					ThreadManager.Add(eventsThread);
				}
				else
				{
					traceSource.TraceEvent(TraceEventType.Warning, 0,
						"Ignoring request as another update is in progress.");
				}
			}

			/// <summary>
			///     This is a nasty hack because I can't treat the progress bar as an individual control, I need to interrogate the
			///     pane
			/// </summary>
			/// <param name="paneIsVisible"></param>
			/// <param name="popupText"></param>
			/// <param name="progressBarPos"></param>
			private void ShowProgressPopup(bool paneIsVisible, string popupText, int progressBarPos)
			{
				SendToDisplays(new ProgressPopupValueEventArgs(paneIsVisible, popupText, progressBarPos, null));
			}

			/// <summary>
			///     Upload a new firmware image to the device
			/// </summary>
			/// <param name="updateData">parameters of the firmware update</param>
			private void UpdateFirmware(object updateData)
			{
				var firmwareUpdateData = updateData as FirmwareUpdateData;

				if (firmwareUpdateData == null)
				{
					ShowProgressPopup(false, "Firmware update failed", 0);
					return;
				}

				var firmwareUpdateDataValues = firmwareUpdateData.DspDisplayName + " 020 card";

				if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(
						firmwareUpdateData.HardwareVariant))
				{
					ShowProgressPopup(false,
						"Firmware update of " + firmwareUpdateDataValues + " failed - invalid hardware revision", 0);
					Interlocked.Decrement(ref ActionOptions.valuesDisposed);
					return;
				}

				const uint invalidVersion = 0;

				// Both versions are checked again on the update thread, because the button can be
				// pressed while the display shows an error state.
				if ((firmwareUpdateData.CurrentVersion == invalidVersion) ||
						(firmwareUpdateData.RequiredVersion == invalidVersion))
				{
					ShowProgressPopup(false,
						"Firmware update of " + firmwareUpdateDataValues + " failed - invalid current or required version",
						0);
					Interlocked.Decrement(ref ActionOptions.valuesDisposed);
					return;
				}

				if (!expectedJtagDevices.TryGetValue(firmwareUpdateData.HardwareVariant, out var supportedConfigurations))
				{
					ShowProgressPopup(false,
						"Firmware update of " + firmwareUpdateDataValues + " failed - unknown firmware devices", 0);
					Interlocked.Decrement(ref ActionOptions.valuesDisposed);
					return;
				}

				if (!firmwareFileNames.TryGetValue(firmwareUpdateData.HardwareVariant, out var firmwareFile))
				{
					ShowProgressPopup(false, "Firmware update of " + firmwareUpdateDataValues + " failed - unknown programmer file",
						0);
					Interlocked.Decrement(ref ActionOptions.valuesDisposed);
					return;
				}

				try
				{
					// Progress is shown in coarse steps only: 0 at the start, 50 before
					// programming, and 100 on success. Programming itself reports no progress in
					// between.
					ShowProgressPopup(true, "Starting firmware update of " + firmwareUpdateDataValues, 0);

					var jtagCableName = FindJtagCableName(supportedConfigurations);

					traceSource.TraceEvent(TraceEventType.Information, 0,
						"Writing new " + firmwareUpdateDataValues + " firmware" +
						": revision=" + firmwareUpdateData.HardwareVariant +
						", current version=" + firmwareUpdateData.CurrentVersion +
						", required version=" + firmwareUpdateData.RequiredVersion);

					ShowProgressPopup(true, "Updating " + firmwareUpdateDataValues + " firmware", 50);

					// This is the long, blocking programming step; it runs on the background
					// thread started in Input so that the caller is not held up. A false return
					// value means the programming failed, not that the cable was missing.
					var onOff = UsbBlasterDriver.UpdateFirmware(jtagCableName,
						Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, FirmwareSubdirectory, firmwareFile));

					if (onOff)
					{
						traceSource.TraceEvent(TraceEventType.Information, 0,
							"Update of " + firmwareUpdateDataValues + " firmware finished.");
						// The new firmware only takes effect after a power cycle, so the display
						// keeps showing the old current version until the card reports again.
						ShowProgressPopup(false, "Firmware update of " + firmwareUpdateDataValues + " finished (power cycle required)",
							100);
					}
					else
					{
						traceSource.TraceEvent(TraceEventType.Error, 0,
							"Update of " + firmwareUpdateDataValues + " firmware failed.");
						ShowProgressPopup(false, "Firmware update of " + firmwareUpdateDataValues + " failed - programming error", 0);
					}
				}
				catch (CableException ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						"Update of " + firmwareUpdateDataValues + " firmware failed with: {0}", ex.Message);
					ShowProgressPopup(false, "Firmware update of " + firmwareUpdateDataValues + " failed - cable not found", 0);
				}
				catch (Exception ex)
				{
					traceSource.TraceEvent(TraceEventType.Error, 0,
						"Update of " + firmwareUpdateDataValues + " firmware failed with: {0}", ex.Message);
					ShowProgressPopup(false, "Firmware update of " + firmwareUpdateDataValues + " failed", 0);
				}
				finally
				{
					// This runs once UpdateFirmware reaches the try block, and each validation
					// failure above releases the flag itself, so any failure or exception returns
					// the flag to 0 and later presses can start an update. A null argument returns
					// before the checks, so the flag is not released on that path.
					Interlocked.Decrement(ref ActionOptions.valuesDisposed);
				}
			}

			/// <summary>
			///     Fetch the USB Blaster name from the cable containing the requested devices
			/// </summary>
			/// <param name="supportedConfigurations">Expected JTAG devices</param>
			/// <returns>USB Blaster name</returns>
			private static string FindJtagCableName(List<string[]> supportedConfigurations)
			{
				if (!UsbBlasterDriver.ReadUsbBlasterInfo(out var dictCableNameToDevices))
				{
					throw new CableException("Could not read USB Blaster info.");
				}

				foreach (var cable in dictCableNameToDevices)
				{
					traceSource.TraceEvent(TraceEventType.Information, 0, "Looking on cable: " + cable.Key);

					foreach (var requiredDevices in supportedConfigurations)
					{
						traceSource.TraceEvent(TraceEventType.Information, 0,
							requiredDevices.Aggregate("Looking for devices:", (text, device) => text + " " + device));

						// A cable matches only when every device string of one configuration
						// appears in its device list. For Rev4_020 that means both "EP4CGX75" and
						// "5M1270Z/EPM1270", or else both "EP4CGX50" and "5M1270Z/EPM1270". The
						// first matching cable in dictionary order is used.
						if (requiredDevices.Count(device => cable.Value.Contains(device)) == requiredDevices.Length)
						{
							traceSource.TraceEvent(TraceEventType.Information, 0, "Found cable: {0}", cable.Key);
							return cable.Key;
						}
					}
				}

				// Throwing CableException here, as in the read failure above, makes UpdateFirmware
				// show "cable not found" instead of the generic failure text.
				throw new CableException("Could not find cable with the required devices.");
			}

			/// <summary>
			///     Class to contain all the parameters for a firmware update
			/// </summary>
			private class FirmwareUpdateData
			{
				/// <summary>
				///     Get/Set DSP name used for debug purposes
				/// </summary>
				private string dspDisplayName;

				/// <summary>
				///     Get/Set hardware variant
				/// </summary>
				private ConsoleHardwareConfiguration.DspSoundCardHardwareVariant hardwareVariant;

				/// <summary>
				///     Get/Set current application version
				/// </summary>
				private uint currentVersion;

				/// <summary>
				///     Get/Set required application version
				/// </summary>
				private uint requiredVersion;

				/// <summary>
				///     Constructor
				/// </summary>
				public FirmwareUpdateData()
				{
				}

				/// <summary>
				///     Get/Set DSP name used for debug purposes
				/// </summary>
				public string DspDisplayName
				{
					get => dspDisplayName;
					set => dspDisplayName = value;
				}

				/// <summary>
				///     Get/Set hardware variant
				/// </summary>
				public ConsoleHardwareConfiguration.DspSoundCardHardwareVariant HardwareVariant
				{
					get => hardwareVariant;
					set => hardwareVariant = value;
				}

				/// <summary>
				///     Get/Set current application version
				/// </summary>
				public uint CurrentVersion
				{
					get => currentVersion;
					set => currentVersion = value;
				}

				/// <summary>
				///     Get/Set required application version
				/// </summary>
				public uint RequiredVersion
				{
					get => requiredVersion;
					set => requiredVersion = value;
				}
			}
		}
	}

	//#########################################################################
	//#########################################################################

	internal class ControlManager
	{
		private double valueA;

		private double valueB;

		private double valueC;

		private double valueD;

		private double valueE;

		//=========================================================================================

		public ControlManager()
		{
			OpenSolution();
		}

		//=========================================================================================

		public double A
		{
			get => valueA;
			set => valueA = value;
		}

		public double B
		{
			get => valueB;
			set => valueB = value;
		}

		public double C
		{
			get => valueC;
			set => valueC = value;
		}

		public double D
		{
			get => valueD;
			set => valueD = value;
		}

		public double E
		{
			get => valueE;
			set => valueE = value;
		}

		//=========================================================================================

		public void OpenSolution()
		{
			A = 0.0;
			B = 0.0;
			C = 0.0;
			D = 0.0;
			// E starts at 1.0 while the other values start at 0.0.
			E = 1.0;
		}
	}

	//#########################################################################
	//#########################################################################

	internal class ToolbarSite
	{
		private int route;

		private double level;

		//=========================================================================================

		public ToolbarSite()
		{
			ConnectDevice();
		}

		//=========================================================================================

		public void ConnectDevice()
		{
			route = FixedRoutes.SILENCE;
			level = 0.0;
		}

		//=========================================================================================

		public int ExtractDrive
		{
			get => route;
			set => route = value;
		}

		public double DeployDeployment
		{
			get => level;
			set => level = value;
		}
	}

	//#########################################################################
	//#########################################################################

	internal class ClientCollection
	{
		private int type;

		private float w0;

		private float q;

		private float gainRangeDb;

		private float staticGainDb;

		private float threshold;

		private float slope;

		private float attack;

		private float release;

		private DynamicEqTriggerMode triggerMode;

		//=========================================================================================

		public ClientCollection()
		{
			ViewMemory();
		}

		//=========================================================================================

		public void ViewMemory()
		{
			Type = 0;
			W0 = 1.0f;
			Q = 1.0f;
			GainRangeDb = 0.0f;
			StaticGainDb = 0.0f;
			Threshold = 1.0f;
			Slope = 1.0f;
			Attack = 0.01f;
			// These defaults hold until the settings are changed: the trigger is off, and Release
			// starts well below Attack.
			Release = 0.0001f;
			TriggerMode = DynamicEqTriggerMode.TriggerModeOff;
		}

		//=========================================================================================

		public int Type
		{
			get => type;
			set => type = value;
		}

		public float W0
		{
			get => w0;
			set => w0 = value;
		}

		public float Q
		{
			get => q;
			set => q = value;
		}

		public float GainRangeDb
		{
			get => gainRangeDb;
			set => gainRangeDb = value;
		}

		public float StaticGainDb
		{
			get => staticGainDb;
			set => staticGainDb = value;
		}

		public float Threshold
		{
			get => threshold;
			set => threshold = value;
		}

		public float Slope
		{
			get => slope;
			set => slope = value;
		}

		public float Attack
		{
			get => attack;
			set => attack = value;
		}

		public float Release
		{
			get => release;
			set => release = value;
		}

		public DynamicEqTriggerMode TriggerMode
		{
			get => triggerMode;
			set => triggerMode = value;
		}
	}

	//#########################################################################
	//#########################################################################

	internal class NodeSettings
	{
		private float value1;

		private float value2;

		private float value3;

		private float value4;

		private float value5;

		private float value6;

		private float value7;

		private float value8;

		//=========================================================================================

		public NodeSettings()
		{
			AddSymbol();
		}

		//=========================================================================================

		public float RegisterAddin
		{
			get => value1;
			set => value1 = value;
		}

		public float ViewMemory
		{
			get => value2;
			set => value2 = value;
		}

		public float FindAspect
		{
			get => value3;
			set => value3 = value;
		}

		public float ExitTemplate
		{
			get => value4;
			set => value4 = value;
		}

		public float UnregisterConfig
		{
			get => value5;
			set => value5 = value;
		}

		public float ListEmulator
		{
			get => value6;
			set => value6 = value;
		}

		public float AttachToolbox
		{
			get => value7;
			set => value7 = value;
		}

		public float UpdateProcess
		{
			get => value8;
			set => value8 = value;
		}

		//=========================================================================================

		public void AddSymbol()
		{
			value1 = 0.0f;
			value2 = 1.01f;
			value3 = 0.5f;
			value4 = 0.5f;
			value5 = 0.0f;
			value6 = 0.0f;
			value7 = 0.0f;
			value8 = 0.0f;
		}
	}

	//#########################################################################
	//#########################################################################

	/// <summary>
	///     DSP I/O memory controller class
	/// </summary>
	internal sealed class ImageManager : MemoryController
	{
		/// <summary>
		///     Number of DSP I/O memories (Left and right)
		/// </summary>
		public const int NumMemories = 2;

		/// <summary>
		///     Active PRIRORA MADI connection
		/// </summary>
		private readonly DspConnections priroraMadiConnection;

		/// <summary>
		///     Constructor
		/// </summary>
		internal ImageManager(DspConnections priroraMadiConnection, int index)
			: base(index, NumMemories)
		{
			this.priroraMadiConnection = priroraMadiConnection;
		}

		/// <summary>
		///     Transmit a write message
		/// </summary>
		/// <param name="daisyChainIndex">Daisy chain device index</param>
		/// <param name="address">First word address</param>
		/// <param name="data">Data array</param>
		protected override void SendValidatedData(int daisyChainIndex, int address, ushort[] data)
		{
			const int maxMessageBytes = 128;
			// Each write message is limited to 128 bytes. The four int header fields come before
			// the 16-bit data words, so data must fit in the bytes that remain after that header.
			var txMessage = TxMessage.Allocate(76, maxMessageBytes);
			// The field order (memory index, daisy chain index, address, word count, then data)
			// must stay the same as the order HandlePushMessage reads back from a push.
			txMessage.AddInt(Index);
			txMessage.AddInt(daisyChainIndex);
			txMessage.AddInt(address);
			txMessage.AddInt(data.Length);

			txMessage.AddMultipleUInt16(data);

			priroraMadiConnection.ActiveConnection.SendMessage(txMessage, false);
		}
	}

	//#########################################################################
	//#########################################################################

	/// <summary>
	///     DSP I/O memory push manager class
	/// </summary>
	internal class NetworkType
	{
		/// <summary>
		///     Local list of memory controllers
		/// </summary>
		private readonly ImageManager[] memoryControllers;

		/// <summary>
		///     Active PRIRORA MADI connection
		/// </summary>
		private readonly DspConnections priroraMadiConnection;

		/// <summary>
		///     Local buffer used for memory pushes
		/// </summary>
		private readonly uint[] memoryValues;

		/// <summary>
		///     Constructor
		/// </summary>
		/// <param name="priroraMadiConnection">Active PRIRORA MADI connection</param>
		/// <param name="memoryControllers">List of memory controllers</param>
		public NetworkType(DspConnections priroraMadiConnection, ImageManager[] memoryControllers)
		{
			this.priroraMadiConnection = priroraMadiConnection;
			this.memoryControllers = memoryControllers;

			memoryValues = new uint[2048];

			// The push handler is registered only when a live DSP is in use; otherwise no pushes
			// are ever handled.
			if (Options.Options.UsesLiveDsp)
			{
				this.priroraMadiConnection.DeployGroup(77, HandlePushMessage);
			}
		}

		/// <summary>
		///     Handle a received message
		/// </summary>
		/// <param name="receivedMessage">Received message</param>
		private void HandlePushMessage(PaneInfo receivedMessage)
		{
			// Pushes from any connection other than the active one are silently dropped.
			if (priroraMadiConnection.MessageSourceIsActiveConnection(receivedMessage.AttachMenuItem))
			{
				var memoryNum = receivedMessage.ResolveActivity();
				var daisyChainIndex = receivedMessage.ResolveActivity();
				var address = receivedMessage.ResolveActivity();
				var length = receivedMessage.ResolveActivity();

				// memoryNum is checked against the number of controllers, normally NumMemories
				// (2), so a bad push throws instead of indexing past the array.
				if (memoryNum >= memoryControllers.Length)
				{
					throw new ArgumentException("IOMemoryPushManager: HandlePushMessage memoryNum out of range");
				}

				// address + length must not go past 1024 words. For example, address 1000 with
				// length 24 is accepted, but address 1000 with length 25 throws.
				if (address + length > 1024)
				{
					throw new ArgumentException("IOMemoryPushManager: HandlePushMessage address + length out of range");
				}

				var ioMemoryController = memoryControllers[memoryNum];
				PriroraAssert.Assert(ioMemoryController != null, "ioMemoryController != null");

				// memoryValues is one shared 2048-entry buffer that is reused for every push; it
				// is filled in here and then passed straight to UpdateMemory.
				receivedMessage.OrderToolbox(length, memoryValues);
				ioMemoryController.UpdateMemory(daisyChainIndex, address, length, memoryValues);
			}
		}
	}
}
