/*
 * Starts the broadcast control surface process: Program.Main passes the command line to a
 * ControlSurfaceInit, whose PriroraConsoleApp base runs named init sections in order.
 * ConfigureInitParameters supplies values keyed by init step name. ConfigureInitOrder appends this
 * app's steps to the main section and inserts a further section after StartGarbageTest in the end
 * section. Those steps share the static tileManager and componentCollection, so the tile manager
 * step must run before the power status step and before the wait for tiles. An FTDI access
 * violation requests a restart when the app was started by the system start sequencer, and
 * resuming prompts device redetection.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.BroadcastOfflineConfig;
using PRIRORA.Communication.Ftdi;
using PRIRORA.KvmCard;
using PRIRORA.MeterDataReceiverLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.FrontPanel.Shared.TileManagement;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform;
using PRIRORA.ValdaRio;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.SyncCard;
using PRIRORA.SyncCardClient;
using PRIRORA.SyncCardInterface;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UsbCommunication.Platform;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;

#endregion

namespace BroadcastControlSurface
{
    /// <summary>
    /// Initialisation of the Control Surface. 
    /// </summary>
    class ControlSurfaceInit : PriroraConsoleApp
    {
        #region Private Fields

        /// <summary>
        /// Set by the Broadcast Power Status Manager step. Its DeployAddin then handles the tile
        /// manager's power events.
        /// </summary>
        private static ComponentCollection componentCollection;
        /// <summary>
        /// Set by the Broadcast Tile Manager step and read later by the power status step and by
        /// Wait For Tiles To Be Found. Running either of those first would dereference null.
        /// </summary>
        private static BroadcastTileManager tileManager;

        #endregion

        #region Construction and Finalization

        /// <summary>
        /// A static constructor runs before any instance exists, so the 10 ms meter update interval
        /// is in place before init steps start meter code.
        /// </summary>
        static ControlSurfaceInit()
        {
            MeterSettings.MeterUpdateMs = 10;
        }

        public ControlSurfaceInit()
        {
        }

        #endregion

        #region PriroraConsoleApp Members

        /// <summary>
        /// The base order is configured first, so this app's steps extend it rather than replace
        /// it.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();

            // Only an exact "-R" argument counts; "-r" or "-R1" do not. The flag reaches the tile
            // manager through the step lambda that captures it.
            bool isResuming = Environment.GetCommandLineArgs()
                .Any(arg => arg == "-R");

            AddMainInitElements(GetConsoleAppMainInitSection(), isResuming);

            // The section is filled before it is inserted, so it is complete when placed.
            var ftdiCallback = new InitSection("BroadcastControlSurfaceApp.MidEnd", false);

            ConfigureFtdiCallback(ftdiCallback);

            // Inserting after the StartGarbageTest element places the priority change and the wait
            // for tiles at that point in the end section.
            GetConsoleAppEndInitSection().AddAfter("StartGarbageTest", ftdiCallback);
        }

        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            // These parameters are keyed as "StepName.Setting" and are read by the base class's
            // console init steps.
            InitParameters.AddParameter("AddConsoleInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);

            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "ControlSurface");
            // The telnet port value is passed as it stands, alongside the "ControlSurface" prompt.
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2328);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);

            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.Physical);

            InitParameters.AddParameter("DisplaySystemInformation.Required", true);

            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.BroadcastControlSurface);

            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastControlSurface");
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);

            // The thresholds drop in order: 524288000 is 500 × 1048576, 393216000 is 375 × 1048576
            // and 262144000 is 250 × 1048576, so maximum > high > normal.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 524288000L);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 393216000L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 262144000L);
        }

        #endregion

        /// <summary>
        /// AddLast appends, so the steps run in the order written and each can rely on those above
        /// it. The Assigner step precedes the Status Bar and meter controls steps, and the tile
        /// manager step precedes the surface lock and power status steps.
        /// </summary>
        private void AddMainInitElements(InitSection section, bool isResuming)
        {
            // The steps only wrap actions in lambdas, so nothing here runs until the init sequence
            // executes the section.
            section.AddLast(
                CreateInitElement("Set Endpoint Master",
                    new InitElementImpl(parameters =>
                        NetworkConnectionManager.Instance.SetEndpointMaster(
                            NetworkComponentType.ControlSurface,
                            NetworkComponentType.OutputController))));

            section.AddLast(
                CreateInitElement("Set Surface ID Master",
                    new InitElementImpl(parameters =>
                        NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.OutputController))));

            section.AddLast(
                CreateInitElement("Meter Data Receiver",
                    new InitElementImpl(parameters =>
                        Singleton<MeterDataReceiver>.Instance.Init(MeterDataChannel.ControlSurface))));

            // Stores the new DockingPaneResolver in the inherited Assigner property. This
            // constructor sets up the dictionary size manager, default message display and status
            // tracing.
            section.AddLast(
                CreateInitElement("Assigner",
                    new InitElementImpl(parameters => Assigner = new DockingPaneResolver())));

            section.AddLast(
                CreateInitElement("Hibernation Input Monitor",
                    new InitElementImpl(parameters =>
                    {
                        // The assert checks that surface hibernation is enabled. The monitor is
                        // constructed after the check and is not stored in any field.
                        PriroraAssert.Assert(Options.Options.SupportsSurfaceHibernation,
                            "Attempting to create HibernationInputMonitor when SurfaceHibernation not enabled");

                        new HibernationInputMonitor(TileInput.InputInactivityCounter, HibernationSource.BroadcastSurface);
                    })));

            section.AddLast(
                CreateInitElement("Status Bar",
                    new InitElementImpl(parameters =>
                        Singleton<StatusBar>.Instance.Initialise("ControlSurface Status Bar", AssignerRegularity.SurfaceEndpoint, 0))));

            section.AddLast(
                CreateInitElement("RalneRen",
                    new InitElementImpl(parameters => RalneRenInit.Init(RalneRenInitFlags.ConfigDone))));

            section.AddLast(
                CreateInitElement("Surface Lock Modal Dialog Client",
                    new InitElementImpl(parameters =>
                        DialogClient.CreateClient(ComponentType.ControlSurface, new TileSurfaceLockModalDialog()))));

            section.AddLast(
                CreateInitElement("Create Meter Settings Controls",
                    new InitElementImpl(parameters => Singleton<MeterSettings>.Instance.CreateAssignerControls())));

            // The restart handler is attached before device detection starts, so access violations
            // raised during detection are covered.
            section.AddLast(
                CreateInitElement("FTDI Exception Management",
                    new InitElementImpl(parameters =>
                        FtdiDriver.AccessViolationExceptionCaught += OnFtdiAccessViolation)));

            // Registering the FTDI detector before StartDetection lets the first detection pass
            // include FTDI devices.
            section.AddLast(
                CreateInitElement("FTDI Device Detection",
                    new InitElementImpl(parameters =>
                        PriroraDeviceDetector.RegisterDeviceDetector(new FtdiDeviceDetector()))));

            section.AddLast(
                CreateInitElement("Prirora Device Detection",
                    new InitElementImpl(parameters => PriroraDeviceDetector.StartDetection())));

            // An FTDI USB event does not handle the device itself; it asks the detector to scan
            // again.
            section.AddLast(
                CreateInitElement("FTDI Usb event monitor",
                    new InitElementImpl(parameters =>
                        FtdiUsbEventFilter.FtdiUsbEventOccurred +=
                            (sender, e) => PriroraDeviceDetector.PromptRedetection())));

            section.AddLast(
                CreateInitElement("KVM Card Manager",
                    new InitElementImpl(parameters => Singleton<KvmCardManager>.Instance.BeginCardDetection())));

            section.AddLast(
                CreateInitElement("ScreenConfiguration",
                    new InitElementImpl(parameters => new ScreenConfiguration(null))));

            // Initialise runs first, then TileCreated is subscribed, and StartManaging comes last.
            // Tiles created once managing starts therefore reach ProcessStream.ResolveTreeNode.
            section.AddLast(
                CreateInitElement("Broadcast Tile Manager",
                    new InitElementImpl(parameters =>
                    {
                        tileManager = new BroadcastTileManager(isResuming);
                        tileManager.Initialise();
                        tileManager.TileCreated += ProcessStream.ResolveTreeNode;
                        tileManager.StartManaging();
                    })));

            section.AddLast(
                CreateInitElement("Create Surface Lock",
                    new InitElementImpl(parameters => new SurfaceLockTilesManager())));

            // Depends on tileManager from the earlier step: power events are routed into the new
            // ComponentCollection.
            section.AddLast(
                CreateInitElement("Broadcast Power Status Manager",
                    new InitElementImpl(parameters =>
                    {
                        componentCollection = new ComponentCollection();
                        tileManager.TilePowerEvent += componentCollection.DeployAddin;
                    })));

            // The health source registers its data sources in its constructor, so the instance is
            // not kept here.
            section.AddLast(
                CreateInitElement("ControlSurfaceHealthSource",
                    new InitElementImpl(parameters => new PcitureAttribute(NetworkComponentType.ControlSurface))));

            section.AddLast(
                CreateInitElement("Sync Card Discovery",
                    new InitElementImpl(parameters => Singleton<Discovery>.Instance.Start())));

            section.AddLast(
                CreateInitElement("Sync Card Client",
                    new InitElementImpl(parameters =>
                        new SyncCardClientManager(Singleton<SyncCardManager>.Instance, NetworkComponentType.ControlSurface))));

            section.AddLast(
                CreateInitElement("Surface Offline Config",
                    new InitElementImpl(parameters => new SurfaceConfigElement())));

            // Appended after all the steps above; the value 60 is passed as it stands.
            section.AddLast(CreateInitProgressReporter(60));
        }

        /// <summary>
        /// Raises the process priority first, then blocks until tiles are found on the tile manager
        /// built in the main section.
        /// </summary>
        private void ConfigureFtdiCallback(InitSection section)
        {
            section.AddLast(
                CreateInitElement("Set Process Priority",
                    new InitElementImpl(parameters =>
                        Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal)));

            section.AddLast(
                CreateInitElement("Wait For Tiles To Be Found",
                    new InitElementImpl(parameters => tileManager.WaitForTilesToBeFound())));
        }

        /// <summary>
        /// Base resume work runs first, then the device detector is asked to scan again.
        /// </summary>
        protected override void DoResumeTasks(object sender, EventArgs eventArgs)
        {
            base.DoResumeTasks(sender, eventArgs);

            PriroraDeviceDetector.PromptRedetection();
        }

        #region Exception Monitoring

        /// <summary>
        /// Acts only when the app was launched by the system start sequencer. Otherwise the
        /// exception event has no effect here.
        /// </summary>
        private void OnFtdiAccessViolation(object sender, EventArgs e)
        {
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                SystemStartSequencerClient.Instance.RequestRestartThisApp("FTDI access violation exception.");
            }
        }

        #endregion
    }

    class Program
    {
        #region Private Fields

        /// <summary>
        /// A static readonly field, so the app object is built when Program's statics initialise,
        /// before Main uses it.
        /// </summary>
        private static readonly ControlSurfaceInit app = new ControlSurfaceInit();

        #endregion

        #region Functions

        static void Main(string[] args)
        {
            app.Main(args);
        }

        #endregion
    }
}
