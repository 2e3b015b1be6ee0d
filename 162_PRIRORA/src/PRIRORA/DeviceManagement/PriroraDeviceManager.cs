using System.Globalization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TelviLor;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Screen;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement
{
	/// <summary>
	/// Abstract manager of Sigma/Scorpion USB devices
	/// </summary>
	public abstract class PriroraDeviceManager : IDisposable
	{
		/// <summary>
		/// The default LED colour.
		/// </summary>
		public const LedColourType DefaultColour = LedColourType.White;

		private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("PriroraDeviceManager", SourceLevels.Information);
		private static PriroraDeviceManager s_it;
		private static Rgb deviceManagerBacklightColourRgb = RgbLedColours.ToTileRgb(BacklightColour.White);
		private readonly PriroraDeviceMeterManager m_meterManager = new PriroraDeviceMeterManager();
		private readonly FirmwareVersionListFunction m_firmwareListData;
		private readonly TileInformationFunction m_tileInformationData = new TileInformationFunction("Tile Information", AssignerRegularity.OnRequest, 0, 0);
		private readonly FirmwareUpdateFunction m_firmwareUpdateData;
		private readonly object m_listLock = new object();
		private double m_surfaceIntensityPercentage;
		private int m_screenIntensityPercentage;
		private readonly double m_testModeSurfaceIntensityPercentage;
		private bool m_isInTestMode;

		private readonly HibernationApplicator m_surfaceHibernationApplicator;

		/// <summary>
		/// Populated in the constructor and used by AttachTiles as a flag to
		/// specify that the application was restarted. Note that once the constructor
		/// is called, this field is fixed, so we are safe to use it without any locking.
		/// </summary>
		protected readonly bool m_applicationWasRestarted;

		/// <summary>
		/// List of tiles (see TileDotNet class definition for more info).
		/// </summary>
		private readonly List<PriroraDevice> m_devices = new List<PriroraDevice>();

		/// <summary>
		/// Stores tiles which are currently misconfigured
		/// </summary>
		private readonly Dictionary<string, MisconfiguredTileData> m_misconfiguredTiles =
			            new Dictionary<string, MisconfiguredTileData>();

		/// <summary>
		/// Lock for accessing the misconfigured tiles
		/// </summary>
		protected readonly object m_misconfiguredLockObj = new object();

		/// <summary>
		/// Set of HIDs/PIDs that we know are not PRIRORA devices
		/// </summary>
		private readonly HashSet<string> m_nonPriroraDevicesSet = new HashSet<string>();

		/// <summary>
		/// Lock object for m_nonPriroraDeviceSet
		/// </summary>
		protected readonly object m_nonPriroraDeviceLockObj = new object();

		/// <summary>
		/// Lock object for the pending tiles
		/// </summary>
		private readonly object m_pendingLockObj = new object();

		/// <summary>
		/// When a tile is detected it goes to a pending state until the tile is ready for communications.
		/// This dictionary tracks the connection and pending state of the tiles.  The key is the device identifier.
		/// </summary>
		private readonly Dictionary<string, PendingTileData> m_pendingTiles = new Dictionary<string, PendingTileData>();

		/// <summary>
		/// The tickcount (ie: System.Environment.TickCount) when the last tiles was added to the manager.
		/// </summary>
		protected long m_lastTileAddTime;

		/// <summary>
		/// Keeps track of whether a firmware update is in progress or not.
		/// </summary>
		protected long m_tileFirmwareUpdateCount = 0L;

		/// <summary>
		/// The PRIRORA device manager
		/// </summary>
		protected PriroraDeviceManager(double testModeSurfaceIntensityPercentage, bool applicationWasRestarted)
		{
			// record device manager
			PriroraAssert.Assert(Instance == null, "Created multiple prirora device managers.");
			// A single instance is reachable through Instance. The assert catches a second
			// manager, but the newest one still replaces the stored instance.
			Instance = this;

			// make info widgets
			m_firmwareListData = new FirmwareVersionListFunction();
			m_firmwareUpdateData = new FirmwareUpdateFunction(this);

			m_applicationWasRestarted = applicationWasRestarted;

			// -1 marks both intensities as unset. The Set...Intensities methods skip tiles until a
			// real value is stored.
			SurfaceIntensityPercentage = -1.0;
			m_screenIntensityPercentage = -1;

			m_testModeSurfaceIntensityPercentage = testModeSurfaceIntensityPercentage;

			// If surface hibernation is not supported, the applicator stays null. The hibernation
			// helpers check for that and then do nothing.
			if (Options.Options.SupportsSurfaceHibernation)
			{
				m_surfaceHibernationApplicator = new HibernationApplicator();
			}
		}

		/// <summary>
		/// Starts detection of devices.
		/// </summary>
		protected abstract void RegisterForDevices();

		/// <summary>
		/// Initialise - called by a higher level class so that the device manager specific parts
		/// can initialise safely.
		/// Note: This doesn't really need to be in the constructor, as the derived class will have
		/// to do all the initialisation after this class. Thus, any further setup can just be done
		/// by the derived class.
		/// </summary>
		public void Initialise()
		{
			// create tiles command path
			var tilesCmdLevel = new CmdLevel("TILES", "Tile commands");
			AddTerminalCommands(tilesCmdLevel);
			Singleton<Interp>.Instance.AddCmd(tilesCmdLevel);
		}

		protected virtual void AddTerminalCommands(CmdLevel level)
		{
			level.AddCmd(new Cmd("Show", "Show all information about PriroraDeviceManager", Show));
			level.AddCmd(new Cmd("Search", "Search for Prirora devices.", Search));
			level.AddCmd(new Cmd("ShowTiles", "Show all detected Prirora devices.", ShowTiles));
			level.AddCmd(new Cmd("RestartTile", "Restart the tile with the given serial", RestartTile, new MandatoryArgument("serial", "Serial number of tile to restart.")));
			level.AddCmd(new Cmd("InitTile", "Init the tile with the given serial", InitTile, new MandatoryArgument("serial", "Serial number of tile to init.")));
			level.AddCmd(new Cmd("ShowControls", "Show all detected Prirora device controls.", ShowControls));
			level.AddCmd(new Cmd("CAL", "Calibrate faders.", Calibrate));
			level.AddCmd(new Cmd("Lock", "Lock the tiles.", LockTiles));
			level.AddCmd(new Cmd("Unlock", "Unlock the tiles.", UnlockTiles));
			level.AddCmd(new Cmd("Update", "Update a tile's firmware.", UpdateFn, new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.")));
			level.AddCmd(new Cmd("Disconnect", "Force a tile to disconnect.", DisconnectFn, new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.")));
			level.AddCmd(new Cmd("calLED", "Calibrate RGB LED colours.", CalibrateLeds, new MandatoryArgument("on", "true or false.")));
			level.AddCmd(new Cmd("SoakModeFaderMoveCount", "Sets/gets how many soak mode colour changes before the fader moves.", SetSoakModeMoveCount, new OptionalArgument("count", "How many soak mode colour changes before the fader moves.")));
			level.AddCmd(new Cmd("GetControlStates", "Requests the current control states for the tile.", GetControlStates));
			level.AddCmd(new Cmd("SetBytePerSecondInterval", "Set the number of seconds between logging the number of bytes sent and received. Set 0 to disable the logging.", SetLogBytesPerInterval, new MandatoryArgument("Interval", "The interval between logging the number of bytes sent and received.")));
			level.AddCmd(new Cmd("NumTilesConnected", "Displays the number of tiles connected", GetNumConnectedTiles));
			level.AddCmd(new Cmd("UpdateByIndex", "Update a tile's firmware by the connected index", UpdateByIdxFn, new MandatoryArgument("tileIndex", "Zero based index of the tile that will be updated.")));
		}

		private void RestartTile(UserArgumentValues args)
		{
			PathArguments pathArgs = new PathArguments();
			if (!args.GetValueForArgument("serial", out pathArgs.m_serial))
			{
				Console.WriteLine("You must supply a serial number for the tile to restart.");
				return;
			}

			PriroraDevice foundDevice = null;
			lock (m_listLock)
			{
				// The search runs under the lock, but the found tile is used after the lock is
				// released.
				foundDevice = m_devices.Find(pathArgs.FindTileBySerial);
			}
			if (foundDevice == null)
			{
				Console.WriteLine("Could not find tile with serial " + pathArgs.m_serial);
				return;
			}
			if (!foundDevice.IsConnected)
			{
				Console.WriteLine("Cannot restart a tile which is not connected.");
				return;
			}
			bool result = foundDevice.RestartTile();
			Console.WriteLine(string.Format("Restart tile returned {0}", result));
		}

		private void InitTile(UserArgumentValues args)
		{
			PathArguments pathArgs = new PathArguments();
			if (!args.GetValueForArgument("serial", out pathArgs.m_serial))
			{
				Console.WriteLine("You must supply a serial number for the tile to init.");
				return;
			}

			PriroraDevice foundDevice = null;
			lock (m_listLock)
			{
				foundDevice = m_devices.Find(pathArgs.FindTileBySerial);
			}
			if (foundDevice == null)
			{
				Console.WriteLine("Could not find tile with serial " + pathArgs.m_serial);
				return;
			}
			if (!foundDevice.IsConnected)
			{
				Console.WriteLine("Cannot init a tile which is not connected.");
				return;
			}
			bool result = foundDevice.InitTile();
			Console.WriteLine(string.Format("Init tile returned {0}", result));
		}

		private void Show()
		{
			Show("");
		}

		private void GetNumConnectedTiles()
		{
			// This counts over a snapshot taken by Devices(), not the live list.
			Console.WriteLine(Devices().Where(d => { return d.IsConnected; }).Count());
		}

		private void GetControlStates()
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.GetControlStates(PriroraDevice.RequestControlStates.Switches);
				}
			}
		}

		private void SetLogBytesPerInterval(UserArgumentValues args)
		{
			int interval;
			if (!args.GetInt32ValueForArgument("Interval", out interval))
			{
				Console.WriteLine("Missing or unable to convert parameter into an integer.");
				return;
			}
			Console.WriteLine($"Interval to log the number of bytes sent/received set to every {interval} seconds");
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.SetLogBytesPerInterval(interval);
				}
			}
		}

		/// <summary>
		/// Fetches the specified tile ID out of the command arguments.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <param name="tileId">The tile ID.</param>
		/// <returns>True if the tile ID was present and was parsed correctly, false otherwise.</returns>
		protected static bool FetchTileIdFromArgs(UserArgumentValues args, out int tileId)
		{
			tileId = 0;
			string tileIdString;
			if (!args.GetValueForArgument("Tile ID", out tileIdString))
			{
				Console.WriteLine("Please specify a tile ID.");
				return false;
			}

			// The "0x" prefix is removed before hex parsing, because NumberStyles.HexNumber does
			// not accept it. "0x1A2B" becomes "1A2B", which parses to 6699.
			tileIdString = tileIdString.Replace("0x", "");
			if (!int.TryParse(tileIdString, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out tileId))
			{
				Console.WriteLine("Please specify a valid tile ID of the form 0x1234.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Fetches the specified tile serial out of the command arguments.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <param name="tileSerial">The tile Serial</param>
		/// <returns>True if the tile ID was present and was parsed correctly, false otherwise.</returns>
		protected static bool FetchTileSerialFromArgs(UserArgumentValues args, out string tileSerial)
		{
			if (!args.GetValueForArgument("Tile Serial", out tileSerial))
			{
				Console.WriteLine("Please specify a tile Serial.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the tile out of the device manager given its serial.
		/// </summary>
		/// <param name="args">The arguments.</param>
		/// <returns>The tile it they were specified.</returns>
		protected PriroraDevice GetTileFromArgs(UserArgumentValues args)
		{
			int tileId;
			if (!FetchTileIdFromArgs(args, out tileId))
			{
				return null;
			}

			PriroraDevice foundTile = GetTileByTileId(tileId);
			if (foundTile == null)
			{
				Console.WriteLine(string.Format("Could not find a tile with ID 0x{0:x4}", tileId));
			}

			return foundTile;
		}

		/// <summary>
		/// Search for devices and displays them on the screen
		/// </summary>
		private void Search()
		{
			PriroraDeviceDetector.PromptRedetection();
		}

		/// <summary>
		/// Enumerates tiles and display them on the screen. Also shows important information
		/// about those devices.
		/// </summary>
		private void ShowTiles()
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					Console.WriteLine(String.Format("Tile: ID 0x{0:x4}, HW Ver: {1}, FW Ver: [", tile.TileId, tile.CachedHardwareVersion) +
						String.Format("Cur: {0}, Req: {1}], UpToDate: {2}, Conn. State: {3},", tile.CurrentSwVersion, tile.RequiredSwVersion, tile.IsUpToDate(), tile.GetConnectionStateDiagString()) + " " +
						(tile.Serial != null ? "Serial: " + tile.Serial : "Prev. Serial: " + tile.PreviousSerial));
				}
			}

			lock (m_misconfiguredLockObj)
			{
				foreach (MisconfiguredTileData tileData in m_misconfiguredTiles.Values)
				{
					Console.WriteLine(String.Format("Misconfigured Tile: Serial {0}, ID 0x{1:x4}", tileData.DevIdentifier, tileData.Id));
				}
			}
		}

		/// <summary>
		/// Display the controls of all the tiles
		/// </summary>
		private void ShowControls()
		{

			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.ShowControls();
				}
			}
		}

		/// <summary>
		/// Calibrates faders.
		/// </summary>
		private void Calibrate()
		{
			CalibrateFaders();
		}

		/// <summary>
		/// Lights up calibration LEDs.
		/// </summary>
		/// <param name="args">Port command arguments</param>
		private void CalibrateLeds(UserArgumentValues args)
		{
			string onStr;
			args.GetValueForArgument("on", out onStr);
			// Convert.ToBoolean throws on anything other than "true" or "false" (in any case), and
			// treats null as false.
			bool on = System.Convert.ToBoolean(onStr, CultureInfo.InvariantCulture);
			SetConfigurationMode(on);
		}

		protected void CalibrationStateCtrl_DisplayChanged(object sender, ValueEventArgs e)
		{
			LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;
			if (ledValueEventArgs == null)
			{
				return;
			}

			bool isOn = ledValueEventArgs.LedStatus != LedStatus.Off;
			SetConfigurationMode(isOn);
		}

		private void SetConfigurationMode(bool isOn)
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.SetConfigurationMode(isOn);
				}
			}

			DisplayCalibrationStateChanged(isOn);
		}

		protected virtual void DisplayCalibrationStateChanged(bool isOn)
		{
        }

		private static void SetSoakModeMoveCount(UserArgumentValues args)
        {
			int count;
			if (args.ArgumentIsPresent("count") && args.GetInt32ValueForArgument("count", out count))
            {
				TestFaderAndMetersFunction.SoakMoveCount = count;
            }
			Console.WriteLine($"Soak mode fader move count is {TestFaderAndMetersFunction.SoakMoveCount}");
        }

		/// <summary>
		/// The system-wide tile device manager.
		/// </summary>
		public static PriroraDeviceManager Instance
		{
			get => s_it;
			protected set => s_it = value;
		}

		/// <summary>
		/// The backlight RGB colour
		/// </summary>
		public static Rgb BacklightColourRgb
		{
			get => deviceManagerBacklightColourRgb;
			set => deviceManagerBacklightColourRgb = value;
		}

		/// <summary>
		/// The percentage intensity for surface LEDs
		/// </summary>
		public double SurfaceIntensityPercentage
		{
			get => m_surfaceIntensityPercentage;
			protected set => m_surfaceIntensityPercentage = value;
		}

		/// <summary>
		/// Event raised when the backlight colour changes
		/// </summary>
		public static event EventHandler BacklightColourChanged;

		/// <summary>
		/// Event for reporting that a tile has been created. The value event args
		/// are the ones which reports data uint changes from the tile.
		/// </summary>
		public event EventHandler<TileValueEventArgs> TileCreated;

		/// <summary>
		/// The percentage intensity for screen LEDs. Use -1 when no cached
		/// value exists.
		/// </summary>
		private int ScreenIntensityPercentage
		{
			get => m_screenIntensityPercentage;
			set => m_screenIntensityPercentage = value;
		}

		/// <summary>
		/// The hibernation applicator for this device manager
		/// </summary>
		protected HibernationApplicator m_hibernationApplicator 
		{
			get { return m_surfaceHibernationApplicator; }
		}

		/// <summary>
		/// Called by the higher level to toggle the management of tiles rather than having this
		/// class do it in its constructor.
		/// </summary>
		public void StartManaging()
		{
			// The add-time baseline is set before detection starts, so it is valid even before any
			// tile has been added.
			m_lastTileAddTime = Environment.TickCount;

			//start detection
			RegisterForDevices();

			//start meter polling
			StartMeterPolling();
			// initialise flashing
			Singleton<FlashThread>.Instance.Event += Flash;

			// Initialise testMode before tile ids are allocated.
			Singleton<TestMode>.Instance.Init();
		}

		/// <summary>
		/// Handler of flash events which is forwarded to tiles.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="PRIRORA.DisplayUtils.FlashDataEventArgs"/> instance containing the event data.</param>
		private void Flash(object sender, FlashDataEventArgs e)
		{
			// select tile flags
			byte flags = (byte)((e.FastFlashOn ? 1 : 0) | (e.FlashOn ? 2 : 0));

			// flash tiles
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.SendFlash(flags);
				}
			}
			// Pending tiles get flash commands too, so they stay in step with connected tiles
			// while they wait to be configured.
			lock (m_pendingLockObj)
			{
				foreach (PendingTileData pendingTile in m_pendingTiles.Values)
				{
					pendingTile.SendFlashCommand(flags);
				}
			}
		}

		/// <summary>
		/// Attempts to gets the tile given its identifier (which is specified by client code).
		/// </summary>
		/// <param name="deviceIdentifier">
		/// Identifier of the tile we want. Defined by client; for USB is VID/PID.
		/// </param>
		/// <returns>
		/// The tile, if it can be found; null if it cannot be found.
		/// </returns>
		protected PriroraDevice GetTileByDeviceIdentifier(string deviceIdentifier)
		{
			var tileHelper = new TileHelper(deviceIdentifier);

			lock (m_listLock)
			{
				return m_devices.FirstOrDefault(tileHelper.CheckMatchingDeviceIdentifier);
			}
		}

		/// <summary>
		/// Starts the tile meteing, this may be a no-op if this device manager doesn't support meters.
		/// </summary>
		private void StartMeterPolling()
		{
			m_meterManager.StartMeters();
		}

		/// <summary>
		/// Stops the tile metering, this may be a no-op if this device manager doesn't support meters.
		/// </summary>
		private void StopMeterPolling()
		{
			m_meterManager.StopMeters();
		}

		/// <summary>
		/// Dispose of the manager.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Raise the backlight colour changed event.
		/// </summary>
		protected void OnBacklightColourChanged()
		{
			BacklightColourChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Set the surface LEDs of all tiles to the given intensity
		/// </summary>
		/// <param name="percentageIntensity">The percentage intensity. See UsbPriroraTile.SetSurfaceIntensityPercentage comments for more details.</param>
		protected void SetSurfaceIntensity(double percentageIntensity)
		{
			SurfaceIntensityPercentage = percentageIntensity;
			ApplySurfaceIntensities();
		}

		/// <summary>
		/// Set the screen LEDs of all tiles to the given intensity
		/// </summary>
		/// <param name="percentageIntensity">The percentage intensity. See UsbPriroraTile.SetScreenIntensityPercentage comments for more details.</param>
		protected void SetScreenIntensity(double percentageIntensity)
		{
			PriroraAssert.Assert(percentageIntensity >= 0.0 && percentageIntensity <= 100.0);
			// The percentage is truncated to an integer, so 49.9 is stored as 49.
			ScreenIntensityPercentage = (int)percentageIntensity;
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					SetTileScreenIntensities(tile);
				}
			}
		}

		/// <summary>
		/// Sets the the screen intensities for the given tile.
		/// </summary>
		/// <param name="tile">The tile whos LCD intensities will be set.</param>
		public void SetTileScreenIntensities(PriroraDevice tile)
		{
			// -1 is the "not yet set" marker written by the constructor. Until a real value
			// arrives, tiles keep their own screen intensity.
			if (ScreenIntensityPercentage < 0)
			{
				// don't update screen intensity until it is actually set.
				return;
			}
			ITileSetsScreenIntensity iSetter = tile as ITileSetsScreenIntensity;
			if (iSetter != null)
			{
				ushort setIntensity = GetConverterScreen(iSetter, ScreenIntensityPercentage);
				iSetter.SetScreenIntensity(setIntensity);
			}
		}

		private ushort GetConverterScreen(ITileSetsScreenIntensity setter, double percentage)
		{
			// This maps 0-100% onto the tile's own range. For example, with MaxScreenIntensity 255
			// and 50%, 50 * 2.55 = 127.5, which rounds to 128. Any result above zero is raised to
			// MinScreenIntensity, so a small percentage never rounds down to a dim level the tile
			// cannot show. Exactly 0 stays 0 (off).
			double maxSetIntensity = (double)setter.MaxScreenIntensity / 100.0;

			double renormalizedIntensity = Math.Round(percentage * maxSetIntensity);

			// clip to max
			renormalizedIntensity = Math.Min(renormalizedIntensity, setter.MaxScreenIntensity);

			// set above min if not zero
			if (renormalizedIntensity > 0.0)
			{
				renormalizedIntensity = Math.Max(renormalizedIntensity, setter.MinScreenIntensity);
			}
			return (ushort)renormalizedIntensity;
		}

		/// <summary>
		/// Lock control of tiles.
		/// </summary>
		public void LockTiles()
		{
			SetTileLockEnabled(true);
		}

		/// <summary>
		/// Unlock the tiles.
		/// </summary>
		public void UnlockTiles()
		{
			SetTileLockEnabled(false);
		}

		private void SetTileLockEnabled(bool lockEnabled)
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.EnableTileLock(lockEnabled);
				}
			}
		}

		/// <summary>
		/// Raise the tile created event correctly.
		/// </summary>
		/// <param name="tile">The tile that has been created.</param>
		protected void OnTileCreated(PriroraDevice tile)
		{
			TileCreated?.Invoke(this, tile.GetValueEventArgs());
		}

		public void EnableTestMode(bool enable)
		{
			// Meter polling is stopped or started on every call, even when the mode does not
			// change.
			bool testModeChanged = m_isInTestMode != enable;
			m_isInTestMode = enable;
			if (enable)
			{
				StopMeterPolling();
			}
			else
			{
				StartMeterPolling();
			}

			// Entering is done before the tiles are switched and leaving after, so the brightness
			// change always reaches the tiles in their current mode. Repeating the same mode skips
			// both steps but still resends the mode to every tile.
			if (testModeChanged && enable)
			{
				EnterTestModeCore();
			}
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.EnableTestMode(enable);
				}
			}
			if (testModeChanged && !enable)
			{
				ExitTestModeCore();
			}
		}

		protected void ApplyInitialHibernationState(PriroraDevice priroraDevice)
		{
			if (m_hibernationApplicator != null)
			{
				IHibernates tileAsHibernates = priroraDevice as IHibernates;
				if (tileAsHibernates != null)
				{
					m_hibernationApplicator.ApplyCurrentHibernationState(tileAsHibernates);
				}
			}
		}

		protected void RegisterHibernator(PriroraDevice priroraDevice)
		{
			if (m_hibernationApplicator != null)
			{
				IHibernates tileAsHibernates = priroraDevice as IHibernates;
				if (tileAsHibernates != null)
				{
					m_hibernationApplicator.RegisterHibernator(tileAsHibernates);
				}
			}
		}

		/// <summary>
		/// Enter test mode
		/// </summary>
		private void EnterTestModeCore()
		{
			// Normal intensity must be programmed before the tiles enter test mode, because
			// SetTileSurfaceIntensities now picks the test-mode percentage. That is why this runs
			// before the per-tile EnableTestMode loop.
			ApplySurfaceIntensities();
			// This sleep is needed to give the serial comms time to program the brightness before test mode starts.
			Thread.Sleep(500);
		}

		/// <summary>
		/// Exit test mode
		/// </summary>
		private void ExitTestModeCore()
		{
			// Reapplying intensities after leaving test mode sleeps for a second, so it is queued
			// to the thread pool and the caller is not blocked.
			ThreadPool.QueueUserWorkItem(ApplySurfaceIntensities);
		}

		private void ApplySurfaceIntensities()
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					SetTileSurfaceIntensities(tile);
				}
			}
		}

		protected void SetTileSurfaceIntensities(PriroraDevice tile)
		{
			// A negative value means no intensity has been set yet, so tiles are left unchanged.
			// This holds in test mode too.
			if (SurfaceIntensityPercentage < 0.0)
			{
				// Don't update intensity if it hasn't been set yet.
				return;
			}
			double percentageIntensity = m_isInTestMode ? TestModeSurfaceIntensityPercentage : SurfaceIntensityPercentage;
			tile.SetSurfaceIntensityPercentages(percentageIntensity);
		}

		/// <summary>
		/// Displays the count and gives information about all tiles
		/// in the list
		/// </summary>
		/// <param name="preamble">Preamble string</param>
		public virtual void Show(string preamble)
		{
			Console.WriteLine(preamble + "Tile Manager Info:");
			Console.WriteLine(preamble + "  Non-PRIRORA Devices:");
			// NonPriroraDevices returns a copy taken under its lock, so printing it does not hold
			// the lock.
			foreach (string device in NonPriroraDevices())
			{
				Console.WriteLine(preamble + "    Non-PRIRORA Device " + device);
			}

			Console.WriteLine(preamble + "  Misconfigured Tiles:");
			// This dictionary is read without m_misconfiguredLockObj, unlike every other access to
			// it.
			foreach (KeyValuePair<string, MisconfiguredTileData> data in m_misconfiguredTiles)
			{
				Console.WriteLine(String.Format("{0}    Misconfigured Tile: {1}", preamble, data.Value));
			}

			Console.WriteLine(preamble + "  Pending Tiles:");
			lock (m_pendingLockObj)
			{
				foreach (KeyValuePair<string, PendingTileData> pendingData in m_pendingTiles)
				{
					Console.WriteLine(String.Format("{0}    Pending Tile: {1}", preamble, pendingData.Value));
				}
			}

			Console.WriteLine(String.Format("{0}  Last add time ticks: {1} (ticks now: {2})", preamble, m_lastTileAddTime, Environment.TickCount));
			Console.WriteLine(String.Format("{0}  Tile firmware update count: {1}", preamble, m_tileFirmwareUpdateCount));

			Console.WriteLine(String.Format("{0}  Surface Intensity: {1}%", preamble, SurfaceIntensityPercentage));
			Console.WriteLine(String.Format("{0}  Screen Intensity Percentage: {1}", preamble, ScreenIntensityPercentage));
			Console.WriteLine(String.Format("{0}  Test Mode Surface Intensity: {1}%", preamble, TestModeSurfaceIntensityPercentage));
			Console.WriteLine(String.Format("{0}  Test Mode Is On: {1}", preamble, m_isInTestMode));

			Console.WriteLine(preamble + "  Tiles:");
			lock (m_listLock)
			{
				foreach (PriroraDevice device in m_devices)
				{
					device.Show(preamble + "    ");
					Console.WriteLine();
				}
			}
		}

		/// <summary>
		/// Ask all tiles to calibrate.
		/// </summary>
		public void CalibrateFaders()
		{
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					tile.CalibrateFaders(false);
				}
			}
		}

		/// <summary>
		/// Pass a list of tiles (with serial numbers, current and required version
		/// updated) to Tempest.
		/// </summary>
		public void SendUpdateListToFunction()
		{
			var listOfVersions = new List<VersionData>();
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					string currentVersion = tile.CurrentSwVersion;
					string requiredVersion = tile.RequiredSwVersion;
					// Tiles that have not yet reported a firmware version are left out of the
					// list.
					if (!string.IsNullOrEmpty(currentVersion))
					{
						string name = tile.FirmwareUpdateName;
						if (!tile.IsFirmwarePresentOnDisk())
						{
							listOfVersions.Add(new VersionData(name, currentVersion, requiredVersion, "Error: Missing update file", false, "Update", 0, 0, tile.TileId, tile.Serial));
						}
						else if (tile.IsUpToDate())
						{
							listOfVersions.Add(new VersionData(name, currentVersion, requiredVersion, "Up to date", false, "Update", 0, 0, tile.TileId, tile.Serial));
						}
						else if (!tile.IsUpdateAllowed(currentVersion))
						{
							// Here the required version is reported as the current version. A tile
							// that is not allowed to update shows as up to date, with the update
							// not offered.
							listOfVersions.Add(new VersionData(name, currentVersion, currentVersion, "Up to date", false, "Update", 0, 0, tile.TileId, tile.Serial));
						}
						else
						{
							listOfVersions.Add(new VersionData(name, currentVersion, requiredVersion, "Press and hold button to start update", true, "Update", 0, 0, tile.TileId, tile.Serial));
						}
					}
				}
			}
			m_firmwareListData.SendToDisplays(new VersionListValueEventArgs(listOfVersions.ToArray()));
		}

		/// <summary>
		/// Attempts to gets the tile given its ID (which is allocated to a tile when
		/// it is ready for i/o.
		/// </summary>
		/// <remarks>WARNING: This function has O(n) complexity. Be careful using it.</remarks>
		/// <param name="tileId">ID of tile we want.</param>
		/// <returns>Tile if it can found; null if it cannot be found.</returns>
		protected PriroraDevice GetTileByTileId(int tileId)
		{
			lock (m_listLock)
			{
				foreach (var tile in m_devices)
				{
					if (tile.TileId == tileId)
					{
						return tile;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Attempts to gets the tile given its ID which is connected and found at
		/// the specified index.
		/// </summary>
		/// <remarks>WARNING: This function has O(n) complexity. Be careful using it.</remarks>
		/// <param name="tileIndex">Zero based index of the tile we want.</param>
		/// <returns>Tile if it can found; null if it cannot be found.</returns>
		protected PriroraDevice GetConnectedTileByTileIndex(int tileIndex)
		{
			lock (m_listLock)
			{
				// The index counts connected tiles only. Index 0 is the first connected tile in
				// list order, not the first entry in the list. An index out of range returns null.
				return m_devices.Where(d => d.IsConnected).ElementAtOrDefault(tileIndex);
			}
		}

		/// <summary>
		/// Pass a list of connected tiles to Tempest.
		/// </summary>
		public void SendTileInfoToFunction()
		{
			List<TileValueEventArgs> listOfTileInfo = new List<TileValueEventArgs>();
			lock (m_listLock)
			{
				foreach (PriroraDevice tile in m_devices)
				{
					TileValueEventArgs tileInfo = tile.GetValueEventArgs();
					if (tileInfo.IsConnected)
					{
						// Any tile reported as present must carry a serial, because displays
						// identify tiles by it.
						PriroraAssert.Assert(!string.IsNullOrEmpty(tileInfo.TileSerial), "If a tile IsPresent, then it must have a valid serial number");
					}
					listOfTileInfo.Add(tileInfo);
				}
			}

			TileListValueEventArgs tileListValueEventArgs = new TileListValueEventArgs() { TileList = listOfTileInfo };
			m_tileInformationData.SendToDisplays(tileListValueEventArgs);
		}

		/// <summary>
		/// Dispose of resources contained in the class
		/// </summary>
		/// <param name="canDisposeManagedResources">Set to true only from the non-finalizer Dispose method</param>
		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				m_meterManager.Dispose();
			}
		}

		/// <summary>
		/// Gets the list of tiles in the manager
		/// </summary>
		/// <returns>A copy of the tiles in the order they are in the manager</returns>
		protected List<PriroraDevice> Devices()
		{
			lock (m_listLock)
			{
				// A copy is returned, so callers can iterate over it without holding the list
				// lock.
				return new List<PriroraDevice>(m_devices);
			}
		}

		/// <summary>
		/// Gets the number of tiles currently in the manager
		/// </summary>
		/// <returns>The number of tiles</returns>
		protected int NumDevices()
		{
			lock (m_listLock)
			{
				return m_devices.Count;
			}
		}

		/// <summary>
		/// Adds a device to the device / tile manager list
		/// </summary>
		/// <param name="priroraDevice">The device (which must be a tile)</param>
		protected void AddDevice(PriroraDevice priroraDevice)
		{
			lock (m_listLock)
			{
				m_devices.Add(priroraDevice);
				// The add time is updated under the list lock, together with the add, so readers
				// never see a new tile with an old timestamp.
				m_lastTileAddTime = Environment.TickCount;
			}
		}

		/// <summary>
		/// Updates the firmware of the connected tile at the index given
		/// in the supplied arguments - checks that no other update is in progress
		/// before updating.
		/// </summary>
		/// <param name="args">User port command arguments</param>
		private void UpdateByIdxFn(UserArgumentValues args)
		{
			int tileIndex;
			bool success = false;
			if (!args.ArgumentIsPresent("tileIndex") || !args.GetInt32ValueForArgument("tileIndex", out tileIndex))
			{
				Console.WriteLine("ERROR: Either tile index was not provided or was unable to be converted into an integer");
				return;
			}

			var tile = GetConnectedTileByTileIndex(tileIndex);
			if (tile == null)
			{
				Console.WriteLine($"ERROR: Unable to find tile at index {tileIndex}");
				return;
			}

			Console.WriteLine($"Tile at index {tileIndex} has tile id {tile.TileId}");
			success = CheckAndUpdateTile(tile.TileId, DisplayUpdateProgress);

			if (success)
			{
				Console.WriteLine($"Successfully updated tile with ID 0x{tile.TileId:x4}");
			}
			else
			{
				Console.WriteLine($"ERROR: Failed to update tile with ID 0x{tile.TileId:x4}");
			}
		}

		/// <summary>
		/// Updates the firmware of a tile in the list if it can find the tile ID
		/// in the supplied arguments - checks that no other update is in progress
		/// before updating.
		/// </summary>
		/// <param name="args">User port command arguments</param>
		private void UpdateFn(UserArgumentValues args)
		{
			var tile = GetTileFromArgs(args);
			if (tile == null)
			{
				return;
			}

			bool success = CheckAndUpdateTile(tile.TileId, DisplayUpdateProgress);

			if (success)
			{
				Console.WriteLine($"Successfully updated tile with ID 0x{tile.TileId:x4}");
			}
			else
			{
				Console.WriteLine($"ERROR: Failed to update tile with ID 0x{tile.TileId:x4}");
			}
		}

		/// <summary>
		/// Disconnects a tile from the list if it can find the tile ID
		/// in the supplied arguments.
		/// </summary>
		/// <param name="args">User port command arguments</param>
		private void DisconnectFn(UserArgumentValues args)
		{
			var tile = GetTileFromArgs(args);
			if (tile == null)
			{
				return;
			}

			tile.TestDisconnect();
		}

		private static void DisplayUpdateProgress(FirmwareUpdateProgress eventArgs)
		{
			Console.WriteLine($"{eventArgs.Message} ({eventArgs.PercentageProgress}%)");
		}
		
		/// <summary>
		/// Initiates a firmware update of a particular tile in the manager (by ID).
		/// The tile requested for update must not be currently updating firmware. The update is
		/// is fully completed before returning to ensure only one update at a time.
		/// </summary>
		/// <param name="tileId">Tile to update</param>
		/// <param name="progressCallback">Callback to call.</param>
		/// <returns>True if a firmware update was started for the tile, false otherwise.</returns>
		internal bool CheckAndUpdateTile(int tileId, Action<FirmwareUpdateProgress> progressCallback)
		{
			s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"User requested tile 0x{tileId:x4} firmware update.");
			bool requestedUpdateAllowed = false;

			// Only one firmware update may run at a time: the count goes from 0 to 1 only if it
			// was 0, so a second request made while an update runs is refused at once instead of
			// queued. The finally block always takes it back to 0, even if the update throws.
			if (Interlocked.CompareExchange(ref m_tileFirmwareUpdateCount, 1L, 0L) == 0L)
			{

				try
				{
					PriroraDevice tile = GetTileByTileId(tileId);
					if (tile != null)
					{
						// The update runs to completion on the calling thread, so the slot stays
						// taken until it finishes. If no tile has the ID, the method returns false
						// and the slot is freed.
						requestedUpdateAllowed = tile.UpdateFirmware(progressCallback);
					}
				}
				finally
				{
					// This decrement only runs on the path that took the slot, so the count never
					// drops below zero.
					Interlocked.Decrement(ref m_tileFirmwareUpdateCount);
				}
			}
			else
			{
				s_traceSource.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
			}

			return requestedUpdateAllowed;
		}

		/// <summary>
		/// Gets the list of misconfigured tiles in the manager
		/// </summary>
		/// <returns>A copy of the misconfigured tiles in the order they are in the manager</returns>
		protected List<MisconfiguredTileData> MisconfiguredTiles()
		{
			lock (m_misconfiguredLockObj)
			{
				return new List<MisconfiguredTileData>(m_misconfiguredTiles.Values);
			}
		}

		/// <summary>
		/// Gets the misconfigured tile data if one exists for the provided device identifier.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier to search for.</param>
		/// <returns>The <see cref="MisconfiguredTileData"/> if one exists, null if it doesn't.</returns>
		protected MisconfiguredTileData GetExistingMisconfiguredTileData(string deviceIdentifier)
		{
			lock (m_misconfiguredLockObj)
			{
				return m_misconfiguredTiles.TryGetValueOrDefault(deviceIdentifier, null);
			}
		}

		/// <summary>
		/// Removes the misconfigured data for the specified device identifier
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier of the tile to remove</param>
		/// <returns>True if the removed succeeded, otherwise false</returns>
		protected bool RemoveMisconfiguredData(string deviceIdentifier)
		{
			lock (m_misconfiguredLockObj)
			{
				return m_misconfiguredTiles.Remove(deviceIdentifier);
			}
		}

		/// <summary>
		/// Adds the misconfigured tile data for the specified device identifier
		/// to the collection of misconfigured tiles.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier of the tile to remove</param>
		/// <param name="pendingTileData">The tile data to use to create the misconfigured tile data.</param>
		protected void AddMisconfiguredTileData(string deviceIdentifier, MisconfiguredTileData pendingTileData)
		{
			lock (m_misconfiguredLockObj)
			{
				// Add throws if the identifier is already present. Callers check
				// GetExistingMisconfiguredTileData or remove the old entry first. The stored entry
				// is a fresh copy of the fields passed in.
				m_misconfiguredTiles.Add(
					deviceIdentifier,
					new MisconfiguredTileData
					{
						DevIdentifier = pendingTileData.DevIdentifier,
						Id = pendingTileData.Id
					});
			}
		}

		/// <summary>
		/// Gets the list of non-tile devices in the manager.
		/// </summary>
		/// <returns>A copy of the known non-tile devices in the manager.</returns>
		protected List<string> NonPriroraDevices()
		{
			lock (m_nonPriroraDeviceLockObj)
			{
				return new List<string>(m_nonPriroraDevicesSet);
			}
		}

		/// <summary>
		/// Returns true if we already know this is not a tile, otherwise false.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier (HID path for USB) of the device in question</param>
		/// <returns>True if the device is a known non tile device, false otherwise.</returns>
		protected bool IsKnownNonPriroraDevice(string deviceIdentifier)
		{
			lock (m_nonPriroraDeviceLockObj)
			{
				return m_nonPriroraDevicesSet.Contains(deviceIdentifier);
			}
		}

		/// <summary>
		/// Removes the provided device identifier from the known non-tile devices.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier (HID path for USB) of the device in question</param>
		/// <returns>True if we knew it and we removed it, false otherwise.</returns>
		protected bool RemoveDeviceFromNonPriroraDevices(string deviceIdentifier)
		{
			lock (m_nonPriroraDeviceLockObj)
			{
				return m_nonPriroraDevicesSet.Remove(deviceIdentifier);
			}
		}

		/// <summary>
		/// Adds the provided device identifier to the list of known non-tile devices.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier (HID path for USB) of the device in question</param>
		protected void AddToNonPriroraDevices(string deviceIdentifier)
		{
			lock (m_nonPriroraDeviceLockObj)
			{
				m_nonPriroraDevicesSet.Add(deviceIdentifier);
			}
		}

		/// <summary>
		/// Gets the list of pending devices in the manager.
		/// </summary>
		/// <returns>A copy of the pending devices in the order they are in the manager.</returns>
		protected List<PendingTileData> PendingDevices()
		{
			lock (m_pendingLockObj)
			{
				return new List<PendingTileData>(m_pendingTiles.Values);
			}
		}

		/// <summary>
		/// Gets the number of pending devices currently in the manager
		/// </summary>
		/// <returns>The number of pending devices</returns>
		protected int NumPendingDevices()
		{
			lock (m_pendingLockObj)
			{
				return m_pendingTiles.Count;
			}
		}

		/// <summary>
		/// Removes all pending devices from the dictionary.
		/// </summary>
		protected void ClearPendingDevices()
		{
			lock (m_pendingLockObj)
			{
				m_pendingTiles.Clear();
			}
		}

		/// <summary>
		/// Adds a pending device to the pending device list.
		/// </summary>
		/// <remarks>There may not be a pending device already in the list with the same device identifier, as we use it as a key
		/// to be able to look up the pending device</remarks>
		/// <param name="deviceIdentifier">The device identifier.</param>
		/// <param name="pendingDevice">Pending device to add</param>
		protected void AddPendingDevice(string deviceIdentifier, PendingTileData pendingDevice)
		{
			lock (m_pendingLockObj)
			{
				// The identifier is the lookup key, so a duplicate would quietly replace a pending
				// tile that is still in use. The indexer would allow it, so the assert is the only
				// thing that flags it.
				PriroraAssert.Assert(!m_pendingTiles.ContainsKey(deviceIdentifier), "Unexpected pending tile data");
				m_pendingTiles[deviceIdentifier] = pendingDevice;
			}
		}

		/// <summary>
		/// Returns true if the device identifier for a device is pending, false otherwise.
		/// </summary>
		/// <param name="deviceIdentifier">The device identifier.</param>
		/// <returns>True if the device identifier for a device is pending, false otherwise.</returns>
		protected bool IsDevicePending(string deviceIdentifier)
		{
			lock (m_pendingLockObj)
			{
				return m_pendingTiles.ContainsKey(deviceIdentifier);
			}
		}

		/// <summary>
		/// Percentage surface intensity to apply to tiles during test mode
		/// </summary>
		public double TestModeSurfaceIntensityPercentage
		{
			get { return m_testModeSurfaceIntensityPercentage; }
		}

		/// <summary>
		/// This is the thread-pool entry point for the overload that takes no arguments. Exceptions
		/// are logged, and are rethrown only when the process is set to terminate on unhandled
		/// exceptions, so a failed reapply does not take down the worker otherwise.
		/// </summary>
		private void ApplySurfaceIntensities(object stateInfo)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("ApplySurfaceIntensities");

				// This sleep is needed to give the serial comms time to program the brightness after disconnect test starts.
				// Time often bumps to 100+ msec when moving from test-mode back to normal occurs
				Thread.Sleep(1000);
				
				ApplySurfaceIntensities();
			}
			catch (Exception e)
			{
				s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Error applying surface intensities {e}");
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
				{
					throw;
				}
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Function for sending a list of devices/tiles matched with their firmware
		/// update data to any subclasses.
		/// </summary>
		internal sealed class FirmwareVersionListFunction : AssignerFunction
		{
			/// <summary>
			/// Constructor.
			/// </summary>
			internal FirmwareVersionListFunction()
				: base("TileFirmwareVersionData", AssignerRegularity.Never, 0, 0, DisplayAs.VersionList, null, InputValidity.Invalid, OutputValidity.Valid, DisplayUnits.None, LedColourType.Off, true)
			{
			}

			protected override void Input(ValueEventArgs e)
			{
			}
		}

		/// <summary>
		/// Function for sending firmware update of a particular device.
		/// </summary>
		internal sealed class FirmwareUpdateFunction : AssignerFunction
		{
			/// <summary>
			/// Reference to manager, this is required to select tile by id for update.
			/// </summary>
			private readonly PriroraDeviceManager m_manager;

			/// <summary>
			/// Constructor.
			/// </summary>
			public FirmwareUpdateFunction(PriroraDeviceManager manager)
				: base("TileFirmwareUpdate", AssignerRegularity.Never, 0, 0, DisplayAs.ProgressPopup, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.None, LedColourType.Off, true)
			{
				m_manager = manager;
			}

			/// <summary>
			/// Handles progress update events forwarding them to tempest.
			/// </summary>
			/// <param name="eventArgs">Arguments describing progress</param>
			private void OnUpdateProgress(FirmwareUpdateProgress eventArgs)
			{
				s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"{eventArgs.Message} ({eventArgs.PercentageProgress}%)");
				SendToDisplays(new ProgressPopupValueEventArgs(eventArgs.InProgress, eventArgs.Message, eventArgs.PercentageProgress, eventArgs.HasFailed));
			}

			protected override void Input(ValueEventArgs e)
			{
				IntListValueEventArgs data = e as IntListValueEventArgs;
				if (data != null)
				{
					// Only the first integer is used, and it is taken as the tile ID. An empty
					// list throws here.
					int tileId = data.IntListValue[0];
					m_manager.CheckAndUpdateTile(tileId, OnUpdateProgress);
				}
			}
		}

		/// <summary>
		/// Tile data for tiles which have been misconfigured on connection for some reason
		/// </summary>
		protected class MisconfiguredTileData
		{
			private string m_devIdentifier;
			private int m_id;

			/// <summary>
			/// Construct the tile details
			/// </summary>
			public MisconfiguredTileData()
			{
			}

			/// <summary>
			/// The name of the tile configuration that was rejected.
			/// Used as the key to the tile configuration file.
			/// </summary>
			public string DevIdentifier
			{
				get => m_devIdentifier;
				set => m_devIdentifier = value;
			}

			/// <summary>
			/// The tile id assigned to this tile
			/// </summary>
			public int Id
			{
				get => m_id;
				set => m_id = value;
			}

			/// <summary>
			/// Returns a string that represents the current object.
			/// </summary>
			/// <returns>
			/// A string that represents the current object.
			/// </returns>
			public override string ToString()
			{
				return string.Format("Serial:{0} Tile ID:{1}", DevIdentifier, Id);
			}
		}

		/// <summary>
		/// Tile data for tiles which need to be configured as they have not started up yet.
		/// </summary>
		protected class PendingTileData
		{
			private int m_id;
			private PriroraDeviceProtocol m_connection;
			private TileInitFlags m_initFlags;

			/// <summary>
			/// Construct the tile details
			/// </summary>
			public PendingTileData()
			{
			}
			
			/// <summary>
			/// The HID/PID of the tile, which is unique and final
			/// </summary>
			public string DevIdentifier
			{
				get => Connection.DeviceCommunication.Identifier;
			}

			/// <summary>
			/// The tile id assigned to this tile
			/// </summary>
			public int Id
			{
				get => m_id;
				set => m_id = value;
			}


			/// <summary>
			/// The connection for the tile
			/// </summary>
			public PriroraDeviceProtocol Connection
			{
				get => m_connection;
				set => m_connection = value;
			}

			/// <summary>
			/// The tile initialisation flags read from the tile.
			/// </summary>
			public TileInitFlags InitFlags
			{
				get => m_initFlags;
				private set => m_initFlags = value;
			}

			/// <summary>
			/// Set the tile initialisation flags
			/// </summary>
			/// <param name="initFlags">The initialisation flags read from the tile.</param>
			public void SetInitFlags(TileInitFlags initFlags)
			{
				InitFlags = initFlags;
			}

			internal void SendFlashCommand(byte flags)
			{
				TxMessage txMessage = TxMessage.Allocate(0x1B);
				txMessage.AddByte(flags);
				txMessage.End();
				Connection.Send(txMessage);
				TxMessage.Return(txMessage);
			}

			/// <summary>
			/// Returns a string that represents the current object.
			/// </summary>
			/// <returns>
			/// A string that represents the current object.
			/// </returns>
			public override string ToString()
			{
				return string.Format("Device:{0} Tile ID:{1} Connection Open {2}", DevIdentifier, Id, Connection.DeviceCommunication.IsOpen);
			}
		}

		private sealed class PathArguments
		{
			public string m_serial;

			internal bool FindTileBySerial(PriroraDevice tile)
			{
				return tile.Serial == m_serial;
			}
		}

		private sealed class TileHelper
		{
			public string m_deviceIdentifier;

			public TileHelper(string deviceIdentifier) => m_deviceIdentifier = deviceIdentifier;

			internal bool CheckMatchingDeviceIdentifier(PriroraDevice dev)
			{
				// This compares the identifier against the tile's serial, using an exact ordinal
				// match.
				return string.Equals(dev.Serial, m_deviceIdentifier, StringComparison.Ordinal);
			}
		}
	}
}
