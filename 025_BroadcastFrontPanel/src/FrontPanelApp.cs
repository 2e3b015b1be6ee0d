using System.Collections.Generic;
using PRIRORA.ApplicationViewController;
using PRIRORA.AssignerLib;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.ConsoleIO;
using PRIRORA.FrontPanel.Helper;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.FrontPanel.Shared.Automation;
using PRIRORA.FrontPanel.Shared.FftOverlay;
using PRIRORA.FrontPanel.Shared.FlipToFader;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.FrontPanel.Shared.Helper;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.FrontPanel.Shared.ScreenTopology;
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.Frontpanel.Broadcast.Helper;
using PRIRORA.Frontpanel.Broadcast.Utils;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.GUICommon;
using PRIRORA.MeterSlotsLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ProjectLib;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.HardwareMonitorLib;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.StatusStrip.Utils;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.TempestUtils;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using Assigner = PRIRORA.AssignerLib.Assigner;
[assembly: System.Reflection.AssemblyVersion("3.2.8" + "." + BuildNumber.BUILD_NUMBER)]

#if Tempest
    [assembly: System.Reflection.AssemblyInformationalVersion("3.2.8" + "." + BuildNumber.BUILD_NUMBER + " (" + Version.SourceRevision + ")")]
#endif

namespace BroadcastFrontPanel
{
    

    /// <summary>
    /// Launches front panel processes for the Broadcast Console
    /// </summary>
    //This is in the root namespace because the namespace gets prepended to the start assembly command line, and we don't like it like this!
    class FrontPanelApp : PriroraConsoleApp
    {
        public readonly int
            generatorCollection =
                UISizes.MaxChannelViews;


        public FrontPanelApp()
        {
            MeterSettings.MeterUpdateMs = 40.0;
        }

        /// <summary>
        /// For backwards compatibility, get the assigner as a FrontPanelAssigner object, which is the assigner object we create ourselves
        /// </summary>
        private FrontPanelAssigner BroadcastAssigner
        {
            get { return Assigner as FrontPanelAssigner; }
        }

        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();
            
            GetAppBeginInitSection().AddBefore("DetectNetworkAdapters", CreateInitElement("InitialiseHostNameUtils", InitialiseHostNameUtils));

            // System up - nothing running
            // -------------------------------------------------------------------------------------

            ConfigureConsoleAppBeginSection(GetConsoleAppBeginInitSection());
            // -------------------------------------------------------------------------------------


            ConfigureConsoleAppMainSection(GetConsoleAppMainInitSection());


            InitSection consoleAppMidSection = new InitSection("BroadcastFrontPanelApp.MidEnd", startImmediately: false);
            ConfigureConsoleAppMidEndSection(consoleAppMidSection);
            GetConsoleAppEndInitSection().AddAfter("StartGarbageTest", consoleAppMidSection);

            ConfigureConsoleAppEndSection(GetConsoleAppEndInitSection());
        }


        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();
            InitParameters.AddParameter("AddConsoleInitSections.IsAssignerServer", true);

            InitParameters.AddParameter("AddConsoleInitSections.HasProjectClient", true);
            InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);
            // We launch after we have added the assigner client - Master NC client and RC6Client
            // -------------------------------------------------------------------------------------
            InitParameters.AddParameter("Assigner.DontWaitForTheseAssignerClients", new List<ServerLocation>()
            {
                ServerLocation.MasterNC,
                ServerLocation.AmneBiscuit,
                ServerLocation.RC6Bouncer,
                ServerLocation.ZBouncer,
                ServerLocation.ZBiscuit,
                ServerLocation.LocalConsoleIO
            });

            // Telnet init
            // -------------------------------------------------------------------------------------
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "FrontPanel");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 23);

            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);

            // -------------------------------------------------------------------------------------
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.All);
            InitParameters.AddParameter("DetectNetworkAdapters.SaveAdapterSelectionOnDisk", true);
            InitParameters.AddParameter("DisplaySystemInformation.Required", true);
            // -------------------------------------------------------------------------------------

            // So that we can use the database to know what to do
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.Tempest);
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastFrontPanel");

            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);

            // GC monitoring coefficients
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 7086696038L);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 5315022028L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 3543348019L);
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 100 * 1024L * 1024L);
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 400 * 1024L * 1024L);
        }

        // -------------------------------------------------------------------------------------

        private void CreatePhysicalModelManager(InitParameters parameters)
        {
            new PhysicalModelManager();
        }

        // -------------------------------------------------------------------------------------

        private void ConfigureConsoleAppBeginSection(InitSection initCompleted)
        {
            initCompleted.AddLast(CreateInitElement("ScreenConfiguration", parameters => new ScreenConfiguration()));
            initCompleted.AddLast(CreateInitElement("ConfigureNetworkGroupSettings", ConfigureNetworkGroup));
            initCompleted.AddLast(CreateInitElement("InitialiseAssigner", InitialiseAssigner));
            // Even though we are an assigner server, we are registerring the known assigner classes before we create the eventual assigner
            initCompleted.AddBefore("InitialiseAssigner", CreateInitElement("RegisterKnownTypes", RegisterAssignerEventArgsForDanteTypes));
            initCompleted.AddLast(CreateInitElement("RalneRen", parameters => RalneRenInit.Init(RalneRenInitFlags.All & ~RalneRenInitFlags.AssignerClientInitialisation)));
            initCompleted.AddBefore("RalneRen", CreateInitElement("Connectivity", parameters => Singleton<Connectivity>.Instance.Init()));
            initCompleted.AddBefore("RalneRen", CreateInitElement("CreatePhysicalModelManager", CreatePhysicalModelManager));
            initCompleted.AddLast(CreateInitElement("ScreenDuplicationConfig", parameters => new ScreenTopologyManager()));

            // -----------------------------------------------------------------

            initCompleted.AddLast(CreateInitElement("Project Client", CreateProjectClient));
            // Deserialise storage after project has been constructed
            initCompleted.AddLast(CreateInitElement("Generic Storage Project Items",
                pars => new GenericStorageProjectItemDictionary(Singleton<PRIRORA.ProjectLib.Project>.Instance.Client, null)));

            initCompleted.AddLast(CreateInitElement("Call To Screen", parameters => new CallToScreenManager()));
            initCompleted.AddLast(CreateInitElement("Modal Dialogue Client", parameters => DialogClient.CreateClient(ComponentType.FrontPanel)));

            initCompleted.AddLast(CreateInitElement("Assigner Connectivity", InitialiseAssignerConnectivity));

            // Starts listening for temperature messages
            initCompleted.AddLast(CreateInitElement("Hardware Monitor", parameters => {
                Singleton<HardwareMonitor>.Instance.Init();
                Singleton<HardwareMonitor>.Instance.m_messageEventHandler +=
                    SendMessageForGUIState;
            }));
            initCompleted.AddLast(CreateInitElement("Soft Key Function Group Manager", parameters =>
            {
                new SoftKeyFunctionGroupManager();
            })); // from GraphicsAssigner - Must be populated before any panels start
            initCompleted.AddLast(CreateInitElement("FrontPanelHealthDataSource", parameters =>
            {
                new HealthDataSource(NetworkComponentType.AudioServer);
            }));
            initCompleted.AddLast(CreateInitElement("SnmpCredentialsTransfer",
                parameters => new SnmpCredentialsTransfer()));
            initCompleted.AddLast(CreateInitElement("Tile Setup Functions",
                parameters => TileSetupFunctions.MakeFunctions())); // needed by Layer Manager

            // Set up the Layer Manager
            // -------------------------------------------------------------------------------------
            initCompleted.AddLast(CreateInitElement("Layer Manager",
                parameters =>
                {
                    LayerManager.Flags =
                        LayerManagerFlags.HideEffectsOnActiveControl |
                        LayerManagerFlags.UseHistoryProvider |
                        LayerManagerFlags.HasExtendedUSI |
                        LayerManagerFlags.HasSoftKeysFiltering |
                        LayerManagerFlags.DisplayApplication |
                        LayerManagerFlags.HasAppLaunchProgramChannel |
                        // This version's LayerManager makes the "Overview" layer, which the master selected, master
                        // fader and focus fader paths read, only under this flag.
                        LayerManagerFlags.CreateOverviewLayer |
                        // ...and the tile layers, among them "Source.Regulars" and "Dest.Regulars" that FunctionList's
                        // layer manager path assigners follow, only under this one.
                        LayerManagerFlags.CreateTileLayers
                        ;
                    Singleton<LayerManager>.Instance.RegisterQueryManager(Singleton<QueryManager>.Instance);
                    Singleton<LayerManager>.Instance.SetupTileLayers();
                }));
            // -------------------------------------------------------------------------------------

            // Create all the muting group setup assigner functions
            initCompleted.AddLast(CreateInitElement("MuteGroupingMasterSetupManager", parameters => Singleton<MuteGroupingMasterSetupManager>.Instance.Init()));

            // Create all the SetupFunctions for Faders
            // -------------------------------------------------------------------------------------
            initCompleted.AddLast(CreateInitElement("Init Master Fader Setup Functions", parameters =>
                {
                    new SelectSwitchFunctionAssignment("MasterFaderSetup", "MasterFaderPath");
                }
            ));

            initCompleted.AddLast(CreateInitElement("Init Focus Fader Setup Functions", parameters =>
                {
                    new SelectSwitchFunctionAssignment("FocusFaderSetup", "FocusFaderPath");
                }
            ));
            // -------------------------------------------------------------------------------------

            // Create the Meter Settings used by ChannelViews and VI screen
            initCompleted.AddLast(
                CreateInitElement("Meter Settings", parameters => { Singleton<MeterSettings>.Instance.CreateAssignerFunctions(); }));

            // Mouse and Touch Setttings Storage
            initCompleted.AddLast(
                CreateInitElement("Mouse & Touch Settings Storage", parameters =>
                {
                    Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerFunctions();
                }));


            // Create Assigner Functions that the Shutdown Thread uses for shutdown....
            initCompleted.AddLast(
                CreateInitElement("Create Shutdown Functions", parameters => { SystemShutdownFunctions.CreateShutdownFunctions(); }));

            initCompleted.AddLast(CreateInitProgressReporter(20));


            initCompleted.AddLast(
                CreateInitElement("Create Automation Generic Functions", 
                parameters =>
                {
                    AutomationGenericFunctionManager.MakeFunctions();
                }));

            initCompleted.AddLast(
                CreateInitElement("MasterSelectedPath", parameters =>
                {
                    Singleton<MasterSelectedPath>.Instance.Initialise(); // required by RackElementLabels
                }));
            initCompleted.AddLast(
                CreateInitElement("Master Fader Path", parameters =>
                {
                    Singleton<MasterFaderPath>.Instance.Initialise(); // required by RackElementLabels
                }));
            initCompleted.AddLast(
                CreateInitElement("Focus Fader Path", parameters =>
                {
                    Singleton<FocusFaderPath>.Instance.Initialise(); // required by RackElementLabels
                }));
            initCompleted.AddLast(
                CreateInitElement("Flip To Fader Manager", parameters => { new FlipManager(); }));
            initCompleted.AddLast(
                CreateInitElement("ChannelViewSpillManager", InitialiseChannelViewSpillManager));
            initCompleted.AddLast(
                CreateInitElement("Path Lock Manager", parameters => { var x = Singleton<PathLockManager>.Instance; }));     // preprocesses selected path and control surface selection
            initCompleted.AddLast(
                CreateInitElement("Rack Element Label Functions", parameters => { new RackElementLabelFunctions(); }));  // also preprocesses selected path

            initCompleted.AddLast(
                CreateInitElement("FX Slots Selected Regularity Regular Function",
                    parameters => { new SelectedRegularityRegularFunction("FXSlots.SelectedRegular", AssignerRegularity.Single, 0, 0); }));

            // automation scene functions
            initCompleted.AddLast(
                CreateInitElement("Automation Scene Fire Functions",
                    parameters =>
                    {
                        new FireSceneFunctions();
                    }));



            initCompleted.AddLast(
                CreateInitElement("Create Application View Controller and Functions", CreateApplicationViewController));

            initCompleted.AddLast(CreateInitElement("Init Create Special Functions", parameters => SpecialFunctionBuilder.Build(AssignerFunctionLocation.SetupMenu)));
            // The following should always go near the end of Init....


            initCompleted.AddLast(CreateInitElement("Function and Control Groups",
                parameters => { FrontPanelGroups.UncheckDockingPane(); }));
            // AFter this point Audioserver can start sending requests to FrontPanel for control updates
            initCompleted.AddLast(CreateInitElement("Status bar time is time of day functions", parameters => { CreateStatusBarTimeFunctions(); }));

            // create the monitoring controls
            initCompleted.AddLast(CreateInitElement("Configure Monitoring Controls",
                parameters => { MonitoringControls.MakeAssignerFunctions(); }));

            initCompleted.AddLast(CreateInitElement("Swap Manager Swap Functions", parameters =>
            {
                Singleton<SwapManager>.Instance.CreateSwapModeFunctions(); // overrides individual sleft/right TD is selected functions
            }));

            initCompleted.AddLast(CreateInitElement("TempLayerVisManager", parameters =>
            {
                Singleton<TemporaryLayerVisibilityManager>.Instance.Initialise(true, true);
            }));

            

            initCompleted.AddLast(CreateInitElement("Tile Configuration", parameters =>
                {
                    new TileConfiguration();
                }));

            initCompleted.AddLast(CreateInitElement("Focus Lock Mode Manager", parameters =>
            {
                new FocusLockModeManager();
            }));

            initCompleted.AddLast(CreateInitElement("Store And Recall Brightness Controls", parameters => new StoreAndRecallBrightnessControls()));

            initCompleted.AddLast(CreateInitElement("FFT Analyser Overlay", pars => new FftOverlayManager()));

            if (Options.Options.SupportsSurfaceHibernation)
            {
                initCompleted.AddLast(CreateInitElement("Screen Power Manager And Applier", CreateScreenPowerManagerAndApplier));
            }

            initCompleted.AddLast(
                CreateInitElement("Small Screen Path Selector Assigner",
                    parameters =>
                    {
                        new SmallScreenPathSelectorAssigner();
                    })
            );
            initCompleted.AddLast(CreateInitElement("Detail View Interlocking",parameters => new DetailsViewInterlockFunctions()));

            initCompleted.AddLast(CreateInitProgressReporter(40));
        }

        // -------------------------------------------------------------------------------------

        private void ConfigureConsoleAppMainSection(InitSection initCompleted)
        {
            initCompleted.AddLast(CreateInitElement("Status Bar", parameters =>
            {
                Singleton<StatusBar>.Instance.Initialise("FrontPanel Status Bar", AssignerRegularity.Single, 0);
                new StatusBarCombiner(new FunctionId("Combined Status", AssignerRegularity.Single, 0, 0),
                    new NetworkFunctionId("AudioServer Status Bar", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.AudioServer),
                    new NetworkFunctionId("FrontPanel Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.FrontPanel),
                    new NetworkFunctionId("ChannelView1 Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.ChannelView1),
                    new NetworkFunctionId("ChannelView2 Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.ChannelView2),
                    new NetworkFunctionId("ControlSurface Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.ControlSurface),
                    new NetworkFunctionId("OverviewScreen Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.OverviewScreen),
                    new NetworkFunctionId("AutomationMenu Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.AutomationMenu),
                    new NetworkFunctionId("EffectsMenu Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.EffectsMenu),
                    new NetworkFunctionId("SetupMenu Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.SetupMenu),
                    new NetworkFunctionId("MeterBridgeController Status Bar", AssignerRegularity.Single, 0, 0, AssignerFunctionLocation.MeterBridgeController)
                );
            }));
            initCompleted.AddLast(CreateInitElement("StatusBar Reporter", parameters => { Singleton<StatusBarMessageReporter>.Instance.Init(); }));
            initCompleted.AddLast(CreateInitElement("Create Time Of Day Function",
                parameters => { new TimeOfDayFunction(); }));


            initCompleted.AddLast(CreateInitElement("Configure System Time Synchronisation", ConfigureSystemTimeSynchronisation));


            initCompleted.AddLast(CreateInitElement("Make Initial Assignments",
                parameters => { FunctionList.UncheckDockingPane(); }));


        }

        // -------------------------------------------------------------------------------------

        private void ConfigureConsoleAppMidEndSection(InitSection initCompleted)
        {
            initCompleted.AddLast(CreateInitElement("Client Reassignment Handler", CreateClientReassignmentHandler));
            initCompleted.AddLast(CreateInitElement("KeyboardInputLanguage", parameters =>
            {
                new KeyboardInputLanguageFunction(AssignerRegularity.Master, 0, 0);
            }));
            initCompleted.AddLast(CreateInitElement("Project Client Ready For Load", parameters =>
                {
                    // CLIENT READY FOR LOAD:
                    Singleton<PRIRORA.ProjectLib.Project>.Instance.SetClientReadyForLoad();
                }));
            initCompleted.AddLast(CreateInitElement("Project Client Connectivity Command Handler", parameters =>
                {
                    // Create the connectivity command handler for server commands:
                    Singleton<PRIRORA.ProjectLib.Project>.Instance.CreateClientConnectivityHandler();
                }));

            initCompleted.AddLast(CreateInitProgressReporter(80));

            //Load the system and user scene storage data according to the system and user names
            initCompleted.AddLast(
                CreateInitElement("CSGS/USGS Load", parameters => 
                {
                    //Load the console scene storage
                    ConsoleStorageGenericStorage.LoadValuesFromFile();

                    //Load the user scene storage
                    UserStorageGenericStorage.LoadValuesFromFile();
                }));

            initCompleted.AddLast(CreateInitElement("Configure Authentication", parameters =>
            {
                AuthenticationDatabase.Instance.SetAutoConnectForComponentType(NetworkComponentType.MeterBridgeIOController);

                var meterBridgeComponentTypeList = NetworkComponentTypeHelper.GetMeterBridgeScreenNetworkComponentTypes();
                foreach (var componentType in meterBridgeComponentTypeList)
                {
                    AuthenticationDatabase.Instance.SetAutoConnectForComponentType(componentType);
                }
                AuthenticationDatabase.Instance.StartAuthenticationService();
            }));

            initCompleted.AddLast(CreateInitElement("Configure Connection Manager", parameters =>
            {
                bool canWaitForSubSystemsToFinishConnecting = (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Primary ||
                                                               NetworkGroupManager.Instance.GetMachineRank() == MachineRank.BackUpPrimary ||
                                                               (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.FourthPrimary &&
                                                                // We need to enable this wait as without it causes a connection race to occur.
                                                                (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole || PRIRORA.TempestUtils.ProcessUtil.PretendOnAConsole)));
                NetworkConnectionManager.Instance.StartConnectionService(canWaitForSubSystemsToFinishConnecting);
            }));

        }

        // -------------------------------------------------------------------------------------

        private void ConfigureConsoleAppEndSection(InitSection initCompleted)
        {
            initCompleted.AddBefore("OpenAssignerService", CreateInitElement("Start Application View Controller",
                    parameters => _applicationViewController.Initialise()));
        }

        // -------------------------------------------------------------------------------------

        void TimeOfDayHasBeenReceived(object sender, ValueEventArgs timeOfDayMs)
        {
            TimeSynchroniser.SynchroniseTimeToAudioServer(timeOfDayMs);
        }

        /// <summary>
        /// Display the status bar messages This goes to a function whose name is the sending components name..
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SendMessageForGUIState(object sender, MsgEventArgs e)
        {
            StatusBar.SendMessage(e);
        }

        // -------------------------------------------------------------------------------------

        private void RegisterAssignerEventArgsForDanteTypes(InitParameters parameters)
        {
            RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes();
            ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes();
        }

        // -------------------------------------------------------------------------------------

        private void CreateStatusBarTimeFunctions()
        {
            //All valid screens have a function build to display the time
            foreach (var screenID in StatusBarTimeDisplayFunctionSwapper.ValidScreens)
            {
                new ScreenStatusBarTimeIsTimeOfDayFunction(screenID);
            }
        }

        // -------------------------------------------------------------------------------------

        protected void ConfigureNetworkGroup(InitParameters parameters)
        {
            NetworkConnectionManager.Instance.SetResolveComponentUsingNetworkGroup(NetworkComponentType.AudioServer, MachineRank.Primary);
            NetworkConnectionManager.Instance.SetResolveComponentUsingNetworkGroup(NetworkComponentType.MeterBridgeIOController, MachineRank.BackUpPrimary);
        }

        // -------------------------------------------------------------------------------------

        protected override PRIRORA.AssignerLib.Assigner CreateAssigner(InitParameters parameters)
        {
            return new FrontPanelAssigner();
        }

        private void InitialiseHostNameUtils(InitParameters parameters)
        {
            Singleton<HostNameUtils>.Instance.Initialise(); // protects hwMon against unknow machines - used by Project servers
        }

        private void CreateProjectClient(InitParameters parameters)
        {
            Singleton<PRIRORA.ProjectLib.Project>.Instance.InitClient(new FrontPanelClientInit());
            ProjectClient = Singleton<PRIRORA.ProjectLib.Project>.Instance.Client;
        }

        private void InitialiseAssignerConnectivity(InitParameters parameters)
        {
            // Assigner inits are taken care of by the AddConsoleInitSections option above
            // This registers any database assigners that are to be monitored in the Assigner.
            BroadcastAssigner.InsertAddin();
        }

        private void InitialiseChannelViewSpillManager(InitParameters parameters)
        {
            Singleton<ChannelViewSpillManager>.Instance.Initialise(16, generatorCollection);
        }

        private void CreateApplicationViewController(InitParameters parameters)
        {
            _applicationViewController = new PRIRORA.ApplicationViewController.ApplicationViewController();
        }

        private void CreateScreenPowerManagerAndApplier(InitParameters parameters)
        {
            var screenPowerStateApplier = new ScreenPowerStateApplier();
            var screenBrightnessManager = new ScreenBrightnessManager();

            var screensAreHibernatingAssigner = new ScreensAreHibernatingAssignerFunction("ScreensAreHibernatingAssignerFunction",
                AssignerRegularity.Single, 0, 0);

            new ScreenStateManager(screenPowerStateApplier, screenBrightnessManager);

            _surfaceHibernationManager = new SurfaceHibernationManager();
            
            new HibernationApplicator().RegisterHibernator(screensAreHibernatingAssigner);

            // Used in Wake-up-able processes (For example: The base class for Curtain.)
            RegisterExternalHibernationInputs.RegisterInputs(_surfaceHibernationManager);
        }

        private void ConfigureSystemTimeSynchronisation(InitParameters parameters)
        {
            //Only the MasterNC provides the system time for the rest of the system to synchronise to 
            if (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.BackUpPrimary)
            {
                var assigner = new AutoEventAssignerControl("MasterSystemTimeCtrl", AssignerRegularity.SystemTime, 0, 0);
                assigner.DisplayChanged += TimeOfDayHasBeenReceived;
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(assigner, "MasterSystemTime", AssignerRegularity.Master, 0, 0, AssignerFunctionLocation.AudioServer);
            }
        }

        private void CreateClientReassignmentHandler(InitParameters parameters)
        {
            //Attempt to reconnect if a client has changed address
            new ClientReassignmentStatusHandler(BroadcastAssigner.ClientForServerLocation(ServerLocation.AudioServer), Singleton<ModalDialog>.Instance.DialogManager);
        }

        private PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;
        private SurfaceHibernationManager _surfaceHibernationManager;
    }
}
