/*
 * Builds the broadcast control surface process on the PriroraConsoleApp startup framework.
 * ConfigureInitParameters stores named values for init elements to read. ConfigureInitOrder
 * appends this app's elements to the base main section and inserts a second section after the
 * "StartGarbageTest" element of the end section. Elements run in the order they are added, and
 * later ones depend on earlier ones through the shared statics. The tile manager must exist before
 * the power status manager subscribes to its power events, and before the mid section waits on it.
 * Resume and FTDI USB events prompt device redetection, and an FTDI access violation asks the
 * system start sequencer to restart the app.
 */
namespace BroadcastControlSurface
{
    using System;
    using System.Linq;
    using PRIRORA.Communication.Ftdi;
    using PRIRORA.DeviceManagement;
    using PRIRORA.DeviceManagement.IO;
    using PRIRORA.FrontPanel.Shared.TileManagement;
    using PRIRORA.KvmCard;
    using PRIRORA.ModalDialogLib.Network;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.RalneRen.AppInit;
    using PRIRORA.RalneRen.Platform;
    using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
    using PRIRORA.ValdaRio;
    using PRIRORA.SystemStartSequencerClientLib;
    using PRIRORA.UsbCommunication.Platform;
    using PRIRORA.UtilsLib;
    using PRIRORA.MeterDataReceiverLib;
    using PRIRORA.MeterSlotsLib;
    using PRIRORA.ScreenConfigurationLib;
    using PRIRORA.TalbeVik;
    using PRIRORA.RalneRen.Hibernation;
    using PRIRORA.StatusBarLib;
    using PRIRORA.USBTiles;
    using PRIRORA.USBTiles.Broadcast;
    using PRIRORA.SyncCard;
    using PRIRORA.SyncCardClient;
    using PRIRORA.BroadcastOfflineConfig;

    /// <summary>
    /// The control surface application.
    /// </summary>
    internal class ControlSurfaceApp : PriroraConsoleApp
    {
        /// <summary>
        /// Both statics are set inside init elements, not at construction. Code that reads them is
        /// only valid after the matching element has run.
        /// </summary>
        private static BroadcastPowerStatusManager s_powerStatusManager;
        private static BroadcastTileManager s_tileManager;

        static ControlSurfaceApp()
        {
            // Runs once before any instance exists, so every later use of MeterSettings sees a
            // meter update period of 10.0 ms.
            MeterSettings.MeterUpdateMs = 10.0;
        }

        public ControlSurfaceApp()
        {
        }

        /// <summary>
        /// Configures what needs to be initialized in the desired order.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();

            // Recovery access is on when any command-line argument exactly equals "-R"
            // (case-sensitive). Environment.GetCommandLineArgs also includes the program path as
            // its first entry. The flag is passed to the BroadcastTileManager constructor.
            var recoveryAccess = false;
            var args = Environment.GetCommandLineArgs();
            if (args.Any(arg => arg == "-R"))
            {
                recoveryAccess = true;
            }

            var mainSection = GetConsoleAppMainInitSection();
            // Appends the app-specific elements after whatever the base main section already
            // contains.
            AddMainInitElements(mainSection, recoveryAccess);

            var midSection = new InitSection("BroadcastControlSurfaceApp.MidEnd", false);
            AddMidInitElements(midSection);

            var rearSection = GetConsoleAppEndInitSection();
            // Places the mid section after "StartGarbageTest". Its tile wait dereferences
            // s_tileManager, so it must run after the main section's tile manager element.
            rearSection.AddAfter("StartGarbageTest", midSection);
        }

        /// <summary>
        /// Configures the initialization parameters that will be specific to your application.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            // Base parameters are registered first, so the app-specific keys below are added after
            // them.
            base.ConfigureInitParameters();

            // Each key is "ElementName.Setting", read by the init element of that name. Here
            // telnet uses port 2328 with the prompt "ControlSurface" and also reads from the
            // console.
            InitParameters.AddParameter("AddConsoleInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "ControlSurface");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2328);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);

            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.All);

            // Console
            InitParameters.AddParameter("DisplaySystemInformation.Required", true);

            // Identifies this process to network database discovery as a BroadcastControlSurface
            // component.
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.BroadcastControlSurface);

            // SystemStartSequencer
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastControlSurface");
            // Registers with the system start sequencer as a process without a GUI.
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);

            // GarbageTest
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 524288000L);
            // The garbage test thresholds equal 500, 375 and 250 times 1,048,576, a descending
            // maximum, high and normal ladder.
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 393216000L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 262144000L);
        }

        #region Detail

        private void AddMainInitElements(InitSection section, bool recoveryAccess)
        {
            // AddLast keeps call order as run order, so the elements below run top to bottom.
            section.AddLast(CreateInitElement("Set Endpoint Master", (InitParameters parameters) =>
            {
                NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.CrestronControlProcessor, NetworkComponentType.BroadcastConsoleNeutronSpoof);
            }));

            section.AddLast(CreateInitElement("Set Surface ID Master", (InitParameters parameters) =>
            {
                NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.BroadcastConsoleNeutronSpoof);
            }));

            section.AddLast(CreateInitElement("Meter Data Receiver", (InitParameters parameters) =>
            {
                Singleton<MeterDataReceiver>.Instance.Init(MeterDataChannel.ControlSurface);
            }));

            section.AddLast(CreateInitElement("Assigner", (InitParameters parameters) =>
            {
                // The assigner is created early in the main section, before the status bar, device
                // and tile elements that follow it.
                Assigner = new ControlSurfaceAssigner();
            }));

            section.AddLast(CreateInitElement("Hibernation Input Monitor", (InitParameters parameters) =>
            {
                // The element is always added, so the assertion is checked every time the main
                // section runs. The monitor is built from TileInput's inactivity counter and is
                // not stored.
                PriroraAssert.Assert(Options.Options.SupportsSurfaceHibernation, "Attempting to create HibernationInputMonitor when SurfaceHibernation not enabled");
                new HibernationInputMonitor(TileInput.InputInactivityCounter, HibernationSource.Surface);
            }));

            section.AddLast(CreateInitElement("Status Bar", (InitParameters parameters) =>
            {
                Singleton<StatusBar>.Instance.Initialise("ControlSurface Status Bar", AssignerRegularity.Single, 0);
            }));

            section.AddLast(CreateInitElement("RalneRen", (InitParameters parameters) =>
            {
                RalneRenInit.Init((RalneRenInitFlags)175);
            }));

            section.AddLast(CreateInitElement("Surface Lock Modal Dialog Client", (InitParameters parameters) =>
            {
                DialogClient.CreateClient(ComponentType.ControlSurface, new TileSurfaceLockModalDialog());
            }));

            section.AddLast(CreateInitElement("Create Meter Settings Controls", (InitParameters parameters) =>
            {
                Singleton<MeterSettings>.Instance.CreateAssignerControls();
            }));

            section.AddLast(CreateInitElement("FTDI Exception Management", (InitParameters parameters) =>
            {
                // The handler is attached before any FTDI device detection starts, so access
                // violations raised during detection are already handled.
                FtdiDriver.AccessViolationExceptionCaught += RestartOnFtdiAccessViolation;
            }));

            section.AddLast(CreateInitElement("FTDI Device Detection", (InitParameters parameters) =>
            {
                // The FTDI detector is registered one element before detection starts, so it takes
                // part in the first detection pass.
                PriroraDeviceDetector.RegisterDeviceDetector(new FtdiDeviceDetector());
            }));

            section.AddLast(CreateInitElement("Prirora Device Detection", (InitParameters parameters) =>
            {
                PriroraDeviceDetector.StartDetection();
            }));

            section.AddLast(CreateInitElement("FTDI Usb event monitor", (InitParameters parameters) =>
            {
                // Every FTDI USB event leads to a redetection prompt via OnFtdiUsbEventOccurred.
                FtdiUsbEventFilter.FtdiUsbEventOccurred += OnFtdiUsbEventOccurred;
            }));

            section.AddLast(CreateInitElement("KVM Card Manager", (InitParameters parameters) =>
            {
                Singleton<KvmCardManager>.Instance.BeginCardDetection();
            }));

            section.AddLast(CreateInitElement("ScreenConfiguration", (InitParameters parameters) =>
            {
                new ScreenConfiguration();
            }));

            section.AddLast(CreateInitElement("Broadcast Tile Manager", (InitParameters parameters) =>
            {
                // The manager is initialised and TileCreated is hooked before StartManaging. This
                // means tiles created once managing starts are connected through
                // TileControlAdaptors.ConnectDevice.
                s_tileManager = new BroadcastTileManager(recoveryAccess);
                s_tileManager.Initialise();
                s_tileManager.TileCreated += TileControlAdaptors.ConnectDevice;
                s_tileManager.StartManaging();
            }));

            section.AddLast(CreateInitElement("Create Surface Lock", (InitParameters parameters) =>
            {
                new SurfaceLockTilesManager();
            }));

            section.AddLast(CreateInitElement("Broadcast Power Status Manager", (InitParameters parameters) =>
            {
                // This must follow the tile manager element, because it subscribes to the
                // TilePowerEvent of s_tileManager.
                s_powerStatusManager = new BroadcastPowerStatusManager();
                s_tileManager.TilePowerEvent += s_powerStatusManager.HandleTilePowerEvent;
            }));

            section.AddLast(CreateInitElement("Sync Card Discovery", (InitParameters parameters) =>
            {
                Singleton<PRIRORA.SyncCard.Discovery>.Instance.Start();
            }));

            section.AddLast(CreateInitElement("Sync Card Client", (InitParameters parameters) =>
            {
                // Wires the sync card manager singleton to a client for the
                // CrestronControlProcessor component type.
                new SyncCardClientManager(Singleton<SyncCardManager>.Instance, NetworkComponentType.CrestronControlProcessor);
            }));

            section.AddLast(CreateInitElement("Surface Offline Config", (InitParameters parameters) =>
            {
                new SurfaceConfigElement();
            }));

            section.AddLast(CreateInitProgressReporter(60));
        }

        private void AddMidInitElements(InitSection section)
        {
            section.AddLast(CreateInitElement("Set Process Priority", (InitParameters parameters) =>
            {
                // Raises the whole process to AboveNormal priority once the mid section runs.
                System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.AboveNormal;
            }));

            section.AddLast(CreateInitElement("Wait For Tiles To Be Found", (InitParameters parameters) =>
            {
                // Delegates the wait to the tile manager, which the main section must already have
                // created.
                s_tileManager.WaitForTilesToBeFound();
            }));
        }

        #endregion

        #region Event Responses

        protected override void DoResumeTasks(object sender, EventArgs eventArgs)
        {
            // Base resume work runs first, then device detection is prompted to run again.
            base.DoResumeTasks(sender, eventArgs);

            PriroraDeviceDetector.PromptRedetection();
        }

        /// <summary>
        /// Ignores its arguments and always prompts redetection.
        /// </summary>
        private static void OnFtdiUsbEventOccurred(object sender, EventArgs eventArgs)
        {
            PriroraDeviceDetector.PromptRedetection();
        }

        /// <summary>
        /// Requests a restart of this application from the system start sequencer when the FTDI driver
        /// reports an access violation.
        /// </summary>
        private void RestartOnFtdiAccessViolation(object sender, EventArgs eventArgs)
        {
            // Only a process started by the system start sequencer asks for a restart; otherwise
            // the violation is left unhandled here.
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                SystemStartSequencerClient.Instance.RequestRestartThisApp("FTDI access violation exception.");
            }
        }

        #endregion
    }
}
