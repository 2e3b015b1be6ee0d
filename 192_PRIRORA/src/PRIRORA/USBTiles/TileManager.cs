/*
 * Detects USB tile devices, opens and checks a connection to each one, and turns each into a Tile
 * object, while keeping per-tile fader calibration in an XML file. Detection reaches
 * DeviceDetectedCallback, which skips devices while a firmware update runs and skips duplicates.
 * It then opens communication, which opens, flushes, verifies, reads the id and initialises the
 * device. After that it either queues the device as pending, while a hardware config file still
 * has to be generated, or creates the tile at once. WaitForTilesToBeFound polls until tiles stop
 * arriving, then generates the config file from the pending ids and creates the pending tiles.
 * Subclasses supply config-file generation and construction of a tile from its id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.ValdaRio;
using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using PRIRORA.DeviceManagement.IO.Leds;

namespace PRIRORA.USBTiles
{
    /// <summary>
    /// Abstract base: subclasses implement GenerateHardwareConfigFile and CreateTileFromTileId, and
    /// may extend SetInitialTileParameters.
    /// </summary>
    public abstract class TileManager : PriroraDeviceManager
    {
        /// <summary>
        /// Trace source shared by every instance; Information and more severe events are traced.
        /// </summary>
        private static readonly SeverityTraceSource TMan =
            new SeverityTraceSource("TileManager", SourceLevels.Information);

        /// <summary>
        /// The tile configuration (serials, detection flags, fader calibration) is read from and
        /// written to this XML file in the system config directory.
        /// </summary>
        private static readonly string TileConfigFilePath =
            Path.Combine(SystemFilePaths.ConfigFileDir, "TileConfiguration.xml");

        /// <summary>
        /// Device-info key handed to the detector in RegisterForDevices; only devices registered
        /// under it reach DeviceDetectedCallback.
        /// </summary>
        private const string CONNECT_TILES = "PRIRORA USB TILE";

        /// <summary>
        /// Static, so every instance serialises its reads and writes of the one configuration file
        /// through the same lock.
        /// </summary>
        private static readonly object TileConfigLock = new object();

        /// <summary>
        /// True while a hardware config file still has to be generated. While it is set, detected
        /// devices are held as pending instead of being created, and WaitForTilesToBeFound clears
        /// it once it generates the file.
        /// </summary>
        private bool shouldGenerateHardwareConfigFile;

        protected bool ShouldGenerateHardwareConfigFile
        {
            get { return shouldGenerateHardwareConfigFile; }
            set { shouldGenerateHardwareConfigFile = value; }
        }

        /// <summary>
        /// Guards the generate flag together with the pending-or-create choice. Without it, a
        /// device detected while WaitForTilesToBeFound drains the pending list could be queued
        /// after ClearPendingDevices and never become a tile.
        /// </summary>
        private readonly object _hardwareConfigFileLock = new object();

        /// <summary>
        /// Set in the constructor and never left null there, because loading falls back to a blank
        /// configuration that is saved at once.
        /// </summary>
        private TileConfiguration _tileConfigurationData;

        public TileConfiguration TileConfigurationData
        {
            get { return _tileConfigurationData; }
            private set { _tileConfigurationData = value; }
        }

        /// <summary>
        /// Registers the assigner controls and functions for calibration state, fader calibration,
        /// brightness, backlight colour and config rebuilding, then loads the tile configuration
        /// last.
        /// </summary>
        protected TileManager(double testModeIntensityPercentage, bool applicationWasRestarted)
            : base(testModeIntensityPercentage, applicationWasRestarted)
        {
            // Generation is needed only when the hardware config store did not load a file.
            ShouldGenerateHardwareConfigFile = !ConsoleHardwareConfigStore.LoadedConfigurationFile;
            TestFaderAndMetersFunction.CreateSoakModeFaderMoveCountFunction();

            var calibrationStateCtrl = new AutoEventAssignerControl("TileCalibrationStateCtrl", AssignerRegularity.Event, 0, 0);
            // Binds the control by name to "TileCalibrationState" at the local location; its
            // display changes go to CalibrationStateCtrl_DisplayChanged.
            AssignerLib.Assigner.TheAssigner.AssignByName(calibrationStateCtrl, "TileCalibrationState", AssignerRegularity.Event, 0, 0,
                                              AssignerFunctionLocation.Local);
            calibrationStateCtrl.DisplayChanged += CalibrationStateCtrl_DisplayChanged;

            new global::USBTiles.CalibrateFadersSwitchFunction("CalibrateFaders", AssignerRegularity.Continuous, 0, 0, this);
            new BrightnessAssignerControl(SetSurfaceIntensity, "SurfaceBrightnessCtrl", AssignerRegularity.Event, 0, 0);
            new BrightnessAssignerControl(SetScreenIntensity, "SmallScreenBrightnessCtrl", AssignerRegularity.Event, 0, 0);
            new BacklightColourAssignerControl(SetBacklightColour, "BacklightColourCtrl", AssignerRegularity.Event, 0, 0);
            new RebuildHardwareConfigFunction(this);

            LoadTileConfiguration();
        }

        /// <summary>
        /// Reads the configuration file under the static lock. If the file is missing, or
        /// deserialising it gives null, control falls through to create and save a blank
        /// configuration. If it loads, the detection flags are kept after a restart and cleared on
        /// a fresh start.
        /// </summary>
        private void LoadTileConfiguration()
        {
            if (File.Exists(TileConfigFilePath))
            {
                lock (TileConfigLock)
                {
                    TileConfigurationData =
                        FileSerializableObject<TileConfiguration>.DeserializeViaXmlSerializer(TileConfigFilePath);
                }

                if (TileConfigurationData != null)
                {
                    TMan.TraceEvent(TraceEventType.Information, 0,
                                    "Loaded tile configuration");
                    // On a restart the flags are kept so WaitForTilesToBeFound can stop once every
                    // previously seen tile is back.
                    if (m_applicationWasRestarted)
                    {
                        var numExistingTiles = TileConfigurationData.Tiles.Count(tile => tile.WasPreviouslyDetected);
                        TMan.TraceEvent(TraceEventType.Information, 0,
                                        string.Format("There were {0} previously detected tiles", numExistingTiles));
                    }
                    else
                    {
                        // On a fresh start every tile has to be detected again before its flag is
                        // set, which StoreFaderCalibrationForTile does.
                        TMan.TraceEvent(TraceEventType.Information, 0,
                                        "Clearing the previously detected tiles");
                        foreach (var tileConfig in TileConfigurationData.Tiles)
                        {
                            tileConfig.WasPreviouslyDetected = false;
                        }
                    }
                    // Returning here skips the blank-configuration fallback below.
                    return;
                }
            }
            
            // Reached only when the file is absent or deserialised to null.
            TMan.TraceEvent(TraceEventType.Warning, 0,
                            "Unable to load tile configuration - creating default settings");
            CreateNewTileConfiguration();
        }

        /// <summary>
        /// Writes the whole in-memory configuration under the static lock. Any exception is logged
        /// and not rethrown, so callers carry on with the in-memory data even if the disk copy is
        /// stale.
        /// </summary>
        protected void SaveTileConfiguration()
        {
            try
            {
                lock (TileConfigLock)
                {
                    FileSerializableObject<TileConfiguration>.SerializeViaXmlSerializer(TileConfigurationData,
                                                                                        TileConfigFilePath);
                }

                TMan.TraceEvent(TraceEventType.Information, 0,
                                "Saved tile configuration file");
            }
            catch (Exception e)
            {
                TMan.TraceEvent(TraceEventType.Error, 0, "Error saving {0} file {1}",
                                TileConfigFilePath, e);
            }
        }

        /// <summary>
        /// Replaces the in-memory data with an empty configuration and overwrites the file with it
        /// at once.
        /// </summary>
        private void CreateNewTileConfiguration()
        {
            TileConfigurationData = new TileConfiguration();
            SaveTileConfiguration();
            TMan.TraceEvent(TraceEventType.Information, 0,
                            "Created a blank configuration");
        }

        /// <summary>
        /// Finds or creates the tile's entry by serial and marks it as detected. For each
        /// controller it copies the measured min and max into the calibration entry for that fader
        /// index, then saves the whole file once at the end.
        /// </summary>
        public void StoreFaderCalibrationForTile(string tileSerial, List<FaderController> faderControllers)
        {
            var existingTile = TileConfigurationData.GetOrCreateTileConfigFromSerial(tileSerial);
            existingTile.WasPreviouslyDetected = true;

            // These out variables are reused on each pass; each pass overwrites both before they
            // are read.
            int minPhysicalPosition, maxPhysicalPosition;
            foreach (var faderController in faderControllers)
            {
                var calibrationConfiguration = existingTile.GetFaderCalibrationConfiguration(faderController.FaderIndex);
                faderController.GetFaderMinMax(out minPhysicalPosition, out maxPhysicalPosition);
                calibrationConfiguration.MinPhysicalPositionToUse = minPhysicalPosition;
                calibrationConfiguration.MaxPhysicalPositionToUse = maxPhysicalPosition;
            }

            SaveTileConfiguration();
        }


        /// <summary>
        /// Prints this manager's flag, then has the base class print with two more spaces of
        /// indent.
        /// </summary>
        public override void Show(string preamble)
        {
            Console.WriteLine(preamble + "Tile Manager Info:");
            Console.WriteLine(string.Format("{0}  ShouldGenerateHardwareConfigFile: {1}", preamble,
                                            ShouldGenerateHardwareConfigFile));
            base.Show(preamble + "  ");
        }

        /// <summary>
        /// Blocks until tiles stop appearing, then runs any pending hardware config generation. The
        /// wait is skipped when no detectors are registered or there is no library, but generation
        /// still runs.
        /// </summary>
        public void WaitForTilesToBeFound()
        {
            if (PriroraDeviceDetector.DeviceDetectorsRegisteredAndHasLibrary())
            {
                // Give the tiles time to initialize.
                var endTime = m_lastTileAddTime;
                // A shorter window applies if anything is already open or pending. Example: the
                // last tile opened at tick 50000 with tiles present, so the loop runs until
                // Environment.TickCount reaches 60000.
                var timeout = (NumDevices() > 0 || NumPendingDevices() > 0) ? 10000 : 15000;
                // Snapshot taken at entry of the tiles marked as detected in the saved
                // configuration, used for the early exit on restart.
                var previousTilesFound = TileConfigurationData.Tiles.Where(tile => tile.WasPreviouslyDetected).ToArray();

                var timer = Stopwatch.GetTimestamp();
                // keep delaying until no new tiles have been found for ~10 seconds
                while (Environment.TickCount < endTime + timeout)
                {
                    // If we're restarting the app and all the previously detected tiles have been found, then there is
                    // no need to keep waiting, so we break out of the loop.
                    var tilesList = Devices();
                    var pendingTilesList = PendingDevices();
                    // Only fully created devices count, not pending ones. All on an empty snapshot
                    // is true, so a restart with no previously detected tiles leaves on the first
                    // pass.
                    if (m_applicationWasRestarted && previousTilesFound.All(tile => tilesList.Any(device => device.Serial == tile.Serial)))
                    {
                        TMan.TraceEvent(TraceEventType.Information, 0, "Found all the tiles that were previously detected");
                        break;
                    }
                    TMan.TraceEvent(TraceEventType.Information, 0, "Waiting for tiles to be found...");
                    Thread.Sleep(1000);
                    // Re-reading the last-add time after the sleep extends the window whenever
                    // another tile opened during that second.
                    endTime = m_lastTileAddTime;
                    if (tilesList.Count > 0 || pendingTilesList.Count > 0)
                    {
                        // Once anything is found, the window stays at 10 s and never goes back to
                        // 15 s.
                        timeout = 10000; // if any tiles are found, then there might be some other connected to some extent, so wait for another 10 seconds
                    }
                }
                // Real elapsed time, measured with Stopwatch, used only for the trace below.
                var delayTimeMs = StopwatchHelperFunctions.TimestampTicksToMilliseconds(Stopwatch.GetTimestamp() - timer);

                TMan.TraceEvent(TraceEventType.Information, 0, string.Format("Continuing after waiting {0}ms...", delayTimeMs));
            }

            // The flag is cleared inside the lock before generating. From then on, any callback
            // creates its tile directly instead of adding it to the pending list that is about to
            // be drained.
            lock (_hardwareConfigFileLock)
            {
                if (ShouldGenerateHardwareConfigFile)
                {
                    ShouldGenerateHardwareConfigFile = false;
                    var tilesList = PendingDevices();
                    // The config file is generated from the ids of the pending tiles, and the
                    // store reloads it before those tiles are created.
                    GenerateHardwareConfigFile(tilesList.Select(pendingTile => pendingTile.Id));
                    ConsoleHardwareConfigStore.LoadHardwareConfigFile(null);
                    foreach (var pendingTile in tilesList)
                    {
                        CreateTile(pendingTile);
                    }
                    // Cleared only after every pending tile has gone through CreateTile.
                    ClearPendingDevices();
                }
            }
        }

        /// <summary>
        /// Writes the hardware configuration covering the given tile ids.
        /// </summary>
        abstract protected void GenerateHardwareConfigFile(IEnumerable<int> tileIds);

        /// <summary>
        /// Returns null when no tile can be built for the id: CreateTile then records the device as
        /// misconfigured, and FakeATile reports a failure.
        /// </summary>
        abstract protected Tile CreateTileFromTileId(int tileId);


        /// <summary>
        /// Opens the protocol, waits one second, flushes, then checks that the device answers as a
        /// tile. Each failed step closes the protocol and returns null, so callers only ever get an
        /// open, verified connection or null.
        /// </summary>
        private PriroraDeviceProtocol OpenTileConnectionToDevice(PriroraDeviceCommunication deviceComm)
        {
            TMan.TraceEvent(TraceEventType.Information, 0, "OpenTileConnectionToDevice: Attempting to open connection to device " + deviceComm.Description);
            var protocol = new PriroraDeviceProtocol(deviceComm);
            if (!protocol.Open())
            {
                TMan.TraceEvent(TraceEventType.Error, 0, string.Format("OpenTileConnectionToDevice: Failed to open connection to device {0}", deviceComm));
                protocol.Close();
                return null;
            }
            TMan.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTileConnectionToDevice: Opened connection to device {0}", deviceComm));
            Thread.Sleep(1000);
            if (!protocol.Flush())
            {
                TMan.TraceEvent(TraceEventType.Error, 0, string.Format("OpenTileConnectionToDevice: Failed to flush connection to device {0}", deviceComm));
                protocol.Close();
                return null;
            }

            if (!PriroraDevice.GetIsTile(protocol))
            {
                TMan.TraceEvent(TraceEventType.Error, 0, string.Format("OpenTileConnectionToDevice: Failed to verify device {0} as tile", deviceComm));
                protocol.Close();
                return null;
            }

            return protocol;
        }

        #region Implementations

        protected override void RegisterForDevices()
        {
            // Every device the detector reports under CONNECT_TILES is passed to
            // DeviceDetectedCallback.
            PriroraDeviceDetector.RegisterForDeviceInfo(CONNECT_TILES, DeviceDetectedCallback);
        }

        /// <summary>
        /// A nonzero count means a firmware upload is under way; Interlocked.Read gives an atomic
        /// 64-bit read of the counter.
        /// </summary>
        private bool IsFirmwareUpdateInProgress()
        {
            // check to see if we are in the middle of uploading some new flash
            return (Interlocked.Read(ref m_tileFirmwareUpdateCount) != 0);
        }

        /// <summary>
        /// Handles one detected device. It ignores the device during a firmware update or when the
        /// device is already pending or present. Otherwise it opens communication, handles a device
        /// already known as misconfigured, and then queues or creates the tile under the
        /// config-file lock.
        /// </summary>
        private void DeviceDetectedCallback(PriroraDeviceCommunication deviceComm)
        {
            var deviceIdentifier = deviceComm.Identifier;

            if (IsFirmwareUpdateInProgress())
            {
                TMan.TraceEvent(TraceEventType.Warning, 0,
                                "DeviceDetectedCallback: Not adding tile " + deviceIdentifier + " because firmware update is in progress");
                return;
            }

            try
            {
                // If this tile already exists then we just skip it.
                if (IsDevicePending(deviceIdentifier) || GetTileByDeviceIdentifier(deviceIdentifier) != null)
                {
                    TMan.TraceEvent(TraceEventType.Verbose, 0,
                                    "DeviceDetectedCallback: Existing tile " + deviceIdentifier + " found");
                    return;
                }

                // Connect to the device
                var pendingTileData = OpenCommunicationToDevice(deviceComm);
                if (pendingTileData == null)
                {
                    TMan.TraceEvent(TraceEventType.Error, 0,
                                    "DeviceDetectedCallback: Failed to open tile " + deviceIdentifier);
                    return;
                }

                // A device remembered as misconfigured is closed again if it still reports the
                // same id. If its id has changed, the old record is dropped and the device goes
                // through normal creation.
                var existingMisconfiguredData = GetExistingMisconfiguredTileData(deviceIdentifier);
                if (existingMisconfiguredData != null)
                {
                    if (existingMisconfiguredData.Id == pendingTileData.Id)
                    {
                        TMan.TraceEvent(TraceEventType.Information, 0,
                                        "DeviceDetectedCallback: Tile " + deviceIdentifier + " is known as misconfigured. Closing.");
                        pendingTileData.Connection.Close();
                        return;
                    }

                    RemoveMisconfiguredData(deviceIdentifier);
                }


                lock (_hardwareConfigFileLock)
                {
                    // While generation is pending the tile must wait, because the hardware config
                    // file does not describe it yet.
                    if (ShouldGenerateHardwareConfigFile)
                    {
                        AddPendingDevice(deviceIdentifier, pendingTileData);
                    }
                    else
                    {
                        CreateTile(pendingTileData);
                    }
                }
                
            }
            catch (Exception ex)
            {
                TMan.TraceEvent(TraceEventType.Error, 0,
                                string.Format("DeviceDetectedCallback: Exception: {0}", ex));

                // Exceptions are logged and swallowed unless the process is set to terminate on
                // unhandled exceptions, in which case they are rethrown.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Opens and verifies the connection, reads the tile id and initialises the tile; any
        /// failure closes the connection and returns null. On success it records the time used by
        /// WaitForTilesToBeFound.
        /// </summary>
        private PendingTileData OpenCommunicationToDevice(PriroraDeviceCommunication deviceComm)
        {
            var deviceIdentifier = deviceComm.Identifier;
            TMan.TraceEvent(TraceEventType.Information, 0, "OpenTile: Tile " + deviceIdentifier + " found. Opening...");

            var data = new PendingTileData();
            data.Connection = OpenTileConnectionToDevice(deviceComm);
            if (data.Connection == null)
            {
                TMan.TraceEvent(TraceEventType.Error, 0,
                                "OpenTile: OpenTileConnectionToDevice for tile " + deviceIdentifier + " failed");
                return null;
            }
            TMan.TraceEvent(TraceEventType.Information, 0,
                                          "OpenTile: Connection to tile " + deviceIdentifier + " now open");

            // read id
            data.Id = PriroraDevice.ReadTileId(data.Connection);
            // An id of 0 means the read failed.
            if (data.Id == 0)
            {
                TMan.TraceEvent(TraceEventType.Error, 0, "OpenTile: Failed to read tile " + deviceIdentifier + " id");
                data.Connection.Close();
                return null;
            }
            // The id is logged as four hex digits, for example 0x00a3.
            TMan.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTile: Tile {0} identified with id 0x{1:x4}", deviceIdentifier, data.Id));

            // init tile
            if (!PriroraDevice.InitTile(data.Connection))
            {
                TMan.TraceEvent(TraceEventType.Error, 0, string.Format("OpenTile: Failed to initialise tile 0x{0:x4}", data.Id));
                data.Connection.Close();
                return null;
            }
            TMan.TraceEvent(TraceEventType.Information, 0, string.Format("OpenTile: Tile 0x{0:x4} initialised", data.Id));

            // Updated only after a fully successful open, so failed devices do not extend the wait
            // in WaitForTilesToBeFound.
            m_lastTileAddTime = Environment.TickCount;

            return data;
        }

        /// <summary>
        /// If a tile with this id already exists, it is reconnected when closed and ignored when
        /// still open. Otherwise a new tile is built through the subclass, connected, initialised,
        /// added and announced. A null result records the device as misconfigured instead.
        /// </summary>
        private void CreateTile(PendingTileData data)
        {
            var deviceByTileId = GetTileByTileId(data.Id);

            // If the device found by id is not a Tile, this cast gives null and the code goes on
            // to create a new tile.
            var tile = deviceByTileId as Tile;

            if (tile != null)
            {
                if (!deviceByTileId.IsConnected)
                {
                    TMan.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: Reopened closed tile id 0x{0:x4}", tile.TileId));
                    tile.Connect(data.Connection);
                    // Passing false treats this as a known tile, so any stored fader calibration
                    // is reused instead of calibrating again.
                    InitialiseConnectedTile(tile, false);
                    TMan.TraceEvent(TraceEventType.Information, 0, "CreateTile: reporting new update list");
                    SendUpdateListToFunction();                    
                    SendTileInfoToFunction();
                }
                else
                {
                    TMan.TraceEvent(TraceEventType.Error, 0, string.Format("CreateTile: Ignoring already opened tile id 0x{0:x4}", tile.TileId));
                }
                
                return;
            }

            TMan.TraceEvent(TraceEventType.Information, 0, string.Format("CreateTile: No tile with id 0x{0:x4} exists yet. Creating one...", data.Id));

            tile = CreateTileFromTileId(data.Id);
            if (tile == null)
            {
                TMan.TraceEvent(TraceEventType.Error, 0,
                                string.Format("CreateTile: Unable to create new tile with id 0x{0:x4}", data.Id));

                // Recording the id lets DeviceDetectedCallback close the device at once the next
                // time it reports the same id.
                AddMisconfiguredTileData(data.DevIdentifier, new MisconfiguredTileData
                    {
                        DevIdentifier = data.DevIdentifier,
                        Id = data.Id
                    });
                data.Connection.Close();

                StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Misconfigured tile detected.",
                                                                 StatusMessageDuration.Temporary));

                return;
            }
            TMan.TraceEvent(TraceEventType.Information, 0,
                            string.Format("CreateTile: Created new tile id 0x{0:x4}, type {1}", data.Id, tile.TileType));

            // Connect and set initial settings
            tile.Connect(data.Connection);
            InitialiseConnectedTile(tile, true);
            TMan.TraceEvent(TraceEventType.Information, 0,
                            string.Format("CreateTile: Connected and initialised tile id 0x{0:x4}, h/w ver {1}, s/w current ver {2}, required ver {3}",
                                          data.Id, tile.CachedHardwareVersion, tile.CurrentSwVersion, tile.RequiredSwVersion));

            // Add it to the list of tiles
            AddDevice(tile);
            // Only tiles that implement IHibernates are registered, and only when a hibernation
            // applicator exists.
            if (m_hibernationApplicator != null)
            {
                var hibernates = tile as IHibernates;
                if (hibernates != null)
                {
                    m_hibernationApplicator.RegisterHibernator(hibernates);
                }
            }

            TMan.TraceEvent(TraceEventType.Information, 0,
                            "CreateTile: reporting new tile list");
            SendTileInfoToFunction();
            OnTileCreated(tile);

            TMan.TraceEvent(TraceEventType.Information, 0,
                            "CreateTile: reporting new update list");
            SendUpdateListToFunction();
        }

        /// <summary>
        /// Starts communication, resends state, applies the initial parameters, then sets up the
        /// faders before tile-specific init. Stored calibration is applied only if some exists and
        /// either the app restarted or the tile is reconnecting. Example: a fresh start meeting a
        /// new tile with stored calibration still recalibrates.
        /// </summary>
        private void InitialiseConnectedTile(Tile tile, bool isNewTile)
        {
            tile.StartCommunicationThreads();
            tile.Resend();
            SetInitialTileParameters(tile);

            var tileConfig = TileConfigurationData.GetOrCreateTileConfigFromSerial(tile.Serial);
            var hasFaderCalibration = tileConfig.FaderCalibration.Any();
            if ((m_applicationWasRestarted || !isNewTile) && hasFaderCalibration)
            {
                tile.ApplyExistingFaderCalibration(tileConfig.FaderCalibration);
            }
            else
            {
                tile.CalibrateFaders(true);
            }
            tile.PerformTileSpecificInit();
        }

        /// <summary>
        /// Sets surface and screen intensities and the fader move threshold, then applies the
        /// current hibernation state to tiles that support it.
        /// </summary>
        protected virtual void SetInitialTileParameters(Tile tile)
        {
            SetTileSurfaceIntensities(tile);
            SetTileScreenIntensities(tile);
            tile.SetFaderMoveThreshold();
            if (m_hibernationApplicator != null)
            {
                var hibernates = tile as IHibernates;
                if (hibernates != null)
                {
                    m_hibernationApplicator.ApplyCurrentHibernationState(hibernates);
                }
            }
        }

        #endregion

        #region AssignerFunction

        /// <summary>
        /// Assigner function named "GenerateHardwareConfigFile", with legends "Rebuild" and
        /// "Rebuild Hardware Config". A switch click on it calls RegenerateHardwareConfigFile;
        /// every other input is ignored.
        /// </summary>
        private class RebuildHardwareConfigFunction : AssignerFunction
        {
            readonly TileManager _tileManager;

            public RebuildHardwareConfigFunction(TileManager tileManager) : base(
                "GenerateHardwareConfigFile",
                AssignerRegularity.Event,
                AssignerRegularityHelper.Min(AssignerRegularity.Event),
                0,
                DisplayAs.Function,
                null,
                InputValidity.AnyValue,
                OutputValidity.NotApplicable,
                DisplayUnits.Unknown,
                LedColourType.Environment,
                true)
            {
                AddLegends(new[] { "Rebuild", "Rebuild Hardware Config" });
                _tileManager = tileManager;
            }

            protected override void Input(ValueEventArgs e)
            {
                var switchEvent = e as SwitchValueEventArgs;
                if (switchEvent != null && switchEvent.SwitchValue == SwitchEventType.Click)
                {
                    _tileManager.RegenerateHardwareConfigFile();
                }
            }
        }

        /// <summary>
        /// Rebuilds the config file from the ids of connected devices plus misconfigured tiles, so
        /// those get entries too. It does nothing while the generate flag is set, since
        /// WaitForTilesToBeFound will generate the file, and it neither creates tiles nor changes
        /// the flag.
        /// </summary>
        internal void RegenerateHardwareConfigFile()
        {
            if (ShouldGenerateHardwareConfigFile)
            {
                TMan.TraceInformation("Requested rebuilding hardware configuration file, but we're already set to do it.");
                return;
            }

            TMan.TraceInformation("Rebuilding hardware configuration file.");
            var tileIds = Devices().Where(dev => dev.IsConnected).Select(dev => dev.TileId).ToList(); 
            tileIds.AddRange(MisconfiguredTiles().Select(mis => mis.Id));
            GenerateHardwareConfigFile(tileIds);
        }
        #endregion

        #region AssignerHandlers
        /// <summary>
        /// Converts the colour to tile RGB and stores it before raising the change event, so
        /// handlers read the new value.
        /// </summary>
        private void SetBacklightColour(BacklightColour currentColour)
        {            
            BacklightColourRgb = RgbLedColours.ToTileRgb(currentColour);
            OnBacklightColourChanged();
        }
        #endregion

        #region Terminal Commands

        /// <summary>
        /// Adds three commands on top of the base ones: faking a tile, regenerating the config, and
        /// setting the bitmap display delay.
        /// </summary>
        protected override void AddTerminalCommands(CmdLevel level)
        {
            base.AddTerminalCommands(level);

            level.AddCmd(new Cmd("FakeATile", "Tricks the system into thinking there is a physical tile attached.",
                                 FakeATile,
                                 new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.")));
            level.AddCmd(new Cmd("RegenHwConfig", "Regenerates the hardware config file.", RegenerateHardwareConfigFile));
            level.AddCmd(new Cmd("SetTileBitmapDisplayDelay",
                                 "Sets a delay in milliseconds that the tile display thread will wait after queuing an image to the tile.",
                                 SetTileBitmapDisplayDelay,
                                 new MandatoryArgument("ThreadDelay", "Number of milliseconds that the tile displays.")));
        }

        /// <summary>
        /// Rejects a missing or non-integer argument and clamps negative values to zero, so an
        /// input of -5 sets a 0 ms delay.
        /// </summary>
        private void SetTileBitmapDisplayDelay(UserArgumentValues argValues)
        {
            int threadDelay;
            if (!argValues.GetInt32ValueForArgument("ThreadDelay", out threadDelay))
            {
                TMan.TraceEvent(TraceEventType.Warning, 0, "SetTileBitmapDisplayDelay: You must supply a integer value for the delay in milliseconds.");
                return;
            }
            if (threadDelay < 0)
            {
                threadDelay = 0;
                TMan.TraceEvent(TraceEventType.Warning, 0, string.Format("SetTileBitmapDisplayDelay: Receieved negative value for milliseconds. Defaulting to {0}ms.", threadDelay));
            }
            TMan.TraceEvent(TraceEventType.Warning, 0, string.Format("SetTileBitmapDisplayDelay: Setting bitmap display thread delay value to {0}ms.", threadDelay));
            TileBitmapDisplay.SetUpdateThreadDelay(threadDelay);
        }

        /// <summary>
        /// Creates a tile from an id with no connection, then adds and announces it. Unlike
        /// CreateTile, it does not connect or initialise the tile, register it for hibernation or
        /// send the update list. An id already in use is rejected.
        /// </summary>
        private void FakeATile(UserArgumentValues argValues)
        {
            int id;
            // When the id cannot be parsed, the command stops without creating anything.
            if (!FetchTileIdFromArgs(argValues, out id))
            {
                return;
            }


            if (Devices().Any(tile => tile.TileId == id))
            {
                Console.WriteLine(string.Format("Tile with ID 0x{0:x4} already exists", id));
                return;
            }

            var tile = CreateTileFromTileId(id);
            if (tile == null)
            {
                Console.WriteLine(string.Format("Unable to create tile with ID 0x{0:x4}", id));
                return;
            }

            // Add it to the list of tiles
            AddDevice(tile);
            SendTileInfoToFunction();
            OnTileCreated(tile);
            Console.WriteLine(string.Format("Created tile with ID 0x{0:x4}", id));
        }
        #endregion
    }
}
