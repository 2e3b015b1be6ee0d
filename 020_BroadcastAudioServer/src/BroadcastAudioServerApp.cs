/*
 * Defines the startup and shutdown behaviour of a broadcast audio server application by extending
 * the inherited init framework. ConfigureInitOrder builds three stages: a timer-resolution step, a
 * long main list that creates the assigner, project, cards, DSP engine, configuration and
 * managers, and a mid-end list that starts services and threads. ConfigureInitParameters supplies
 * the settings those stages read. The Assigner set in InitAssigner is shared state:
 * InitConnectivity and StartNameService reach it through the AudioServerAssigner property, so
 * assigner creation must come first. DoBeginShutDownTasks saves the project, runs safe shutdown
 * and reboots the DSP computers on a background task while reporting progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioServer;
using PRIRORA.AudioServer.AccessControl;
using PRIRORA.AudioServer.AudioUtils;
using PRIRORA.AudioServer.AudioUtilsLib;
using PRIRORA.AudioServer.CueAutomation;
using PRIRORA.AudioServer.EventManagement;
using PRIRORA.AudioServer.Initialisation;
using PRIRORA.AudioServer.LicenceManager;
using PRIRORA.AudioServer.Presets;
using PRIRORA.AudioServer.ProductionAutomation;
using PRIRORA.AudioServer.Settings;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.AudioServer.SystemTime;
using PRIRORA.AudioServer.TimecodeLib;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.EventManagement;
using PRIRORA.GenericFunctionLib;
using PRIRORA.KvmCardProxy;
using PRIRORA.KvmCardProxy.KvmControl;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.OfflineConfig;
using PRIRORA.PatchRouting;
using PRIRORA.ProjectLib;
using PRIRORA.Snmp;
using PRIRORA.SnmpService;
using PRIRORA.RalneRen.Platform.Backup;
using PRIRORA.TalbeVik;
using PRIRORA.SyncCardAdapterLib;
using PRIRORA.SyncCardServer;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.TempestEmberPlus;
using PRIRORA.TslUmd;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    // 081 and 013 also declare namespaces Project and AudioEngine; ProcessUtil is also TalbeVik's.
    using Project = PRIRORA.ProjectLib.Project;
    using AudioEngine = PRIRORA.AudioEngineLib.AudioEngine;
    using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
    using SafeShutdown = global::Project.SafeShutdown;
    /// <summary>
    /// Server application that only overrides the init order, the init parameters and the
    /// begin-shutdown work of AudioServerApp; everything it starts is reached through the init
    /// elements it adds.
    /// </summary>
    class BroadcastAudioServerApp : AudioServerApp
    {
        /// <summary>
        /// Cast to SubHostID when asking which GPI numbers are already registered under that sub
        /// host, during the step that handles pre-registered TCM domains.
        /// </summary>
        private const int GpioNameServerSubHostId = 34;

        #region construction

        /// <summary>
        /// Holds no setup of its own; all configuration comes from the overrides below.
        /// </summary>
        public BroadcastAudioServerApp()
        {
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns null if Assigner has not been set yet or is not an AudioServerAssigner; callers rely
        /// on InitAssigner having run first.
        /// </summary>
        private AudioServerAssigner AudioServerAssigner
        {
            get { return Assigner as AudioServerAssigner; }
        }

        #endregion

        #region protected region

        /// <summary>
        /// Startup runs in three stages. A begin section follows the console begin section. Main
        /// elements are appended to the console main section. A mid-end section is inserted inside
        /// the console end section, after its "StartThreadTest" element.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            // The base configuration runs first, so the console sections looked up below already
            // hold its elements when this class extends them.
            base.ConfigureInitOrder();

            //Startup phase 1, add default Startup phase 1 init before Console phase 1 init
            var beginSection = new InitSection("BroadcastAudioServerApp.Begin", false);
            // This section holds a single element. It is flagged false like the mid-end section,
            // and that flag is left as the base class defines it.
            beginSection.AddLast(CreateInitElement("SetSystemTimerResolution", SetSystemTimerResolution));
            // Placing the section after the console begin section makes the timer resolution the
            // first server-specific step of startup.
            TopLevelInitSection.AddAfter(GetConsoleAppBeginInitSection(), beginSection);

            //Startup phase 2 Audio Server Load Configuration Work + window opens + dsp reboot pause
            AddMainInitElements(GetConsoleAppMainInitSection());

            //Startup phase 3
            //insert our additional init sections after licence manager init (which happens in Console Phase 3)
            //and dante registration (which happens at the end of Console Phase 3).
            var midEndSection = new InitSection("BroadcastAudioServerApp.MidEndInit", false);
            // The section is filled before it is inserted. Its elements run in the order of the
            // AddLast calls in AddMidEndInitElements.
            AddMidEndInitElements(midEndSection);
            GetConsoleAppEndInitSection().AddAfter("StartThreadTest", midEndSection); //this is the point licence manager initialisation and thread test happens
        }


        /// <summary>
        /// Each key is written as "InitStepName.Setting" and names an init step the base sections
        /// run. Base parameters are added first, and this class then adds its own values.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            // These three flags make the console sections run as an assigner server with a project
            // client and telnet access control.
            InitParameters.AddParameter<bool>("AddConsoleInitSections.IsAssignerServer", true);
            InitParameters.AddParameter<bool>("AddConsoleInitSections.HasProjectClient", true);
            InitParameters.AddParameter<bool>("AddConsoleInitSections.HasTelnetAccessControl", true);
            InitParameters.AddParameter<string>("InitTelnetAndSeverity.Prompt", "BroadcastAudioServer");
            // Telnet listens on port 2324 with the prompt given above, and the local console is
            // also read.
            InitParameters.AddParameter<int>("InitTelnetAndSeverity.TelnetPort", 2324);
            InitParameters.AddParameter<bool>("InitTelnetAndSeverity.ReadFromConsole", true);
            InitParameters.AddParameter<PRIRORA.NetworkUtils.Platform.DetectionScope>("DetectNetworkAdapters.DetectionScope", PRIRORA.NetworkUtils.Platform.DetectionScope.Any);
            InitParameters.AddParameter<bool>("DetectNetworkAdapters.ShouldRestorePhysicalAdapters", true);
            InitParameters.AddParameter<bool>("DetectNetworkAdapters.TryFixAdapterErrorStatus", true);
            InitParameters.AddParameter<bool>("DetectNetworkAdapters.SaveAdapterSelectionOnDisk", true);
            InitParameters.AddParameter<bool>("DisplaySystemInformation.Required", true);
            InitParameters.AddParameter<NetworkComponentType>("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.AudioServer);
            InitParameters.AddParameter<string>("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastAudioServer");
            InitParameters.AddParameter<bool>("RegisterWithSystemStartSequencer.HasGui", false);
            // The L suffixes keep the arithmetic in long: 8 × 1024 × 1024 × 1024 = 8,589,934,592
            // bytes, which would overflow int (max 2,147,483,647).
            InitParameters.AddParameter<long>("GarbageTest.HighMemoryUse", 8L * 1024L * 1024L * 1024L); // 8Gb
            // 6 × 1024³ = 6,442,450,944 bytes, which sits below the 8,589,934,592 high-use value
            // above.
            InitParameters.AddParameter<long>("GarbageTest.NormalMemoryUse", 6L * 1024L * 1024L * 1024L); // 6Gb
            // 100 × 1024² = 104,857,600 bytes. The GC delta below is 400 × 1024² = 419,430,400
            // bytes.
            InitParameters.AddParameter<long>("GarbageTest.PhysicalMemoryTraceDelta", 100L * 1024L * 1024L); // 100Mb
            InitParameters.AddParameter<long>("GarbageTest.GcMemoryTraceDelta", 400L * 1024L * 1024L); // 400Mb
        }

        #endregion

        #region private region

        /// <summary>
        /// Appends elements to the console main section in a dependency order. The assigner comes
        /// before connectivity and the viewers. The project server comes before its feedback
        /// subscription and the local client. The licence manager comes before the DSP engine and
        /// pack licences. The cue manager comes before the event manager. Progress markers rise
        /// from 20 to 40 to 70 along the way.
        /// </summary>
        private void AddMainInitElements(InitSection section)
        {
            // Early static construction is the first element, ahead of every registration and
            // manager that follows.
            section.AddLast(CreateInitElement("Early Static Construction", parameters => { AudioServerApp.DoEarlyStaticConstruction(); }));

            /*
             * Assigner
             */
            section.AddLast(CreateInitElement("Register Assigner EventArgs For Dante Types", parameters => { RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes(); }));
            // The Dante and IO-net event argument types are registered before the assigner is
            // created in the element after next.
            section.AddLast(CreateInitElement("Register Assigner EventArgs For IO Net Types", parameters => { ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes(); }));
            section.AddLast(CreateInitProgressReporter(20));
            // Sets Assigner. The AudioServerAssigner property returns null until this has run.
            section.AddLast(CreateInitElement("Assigner", InitAssigner));
            // The viewers of the system's settings, capabilities and path numbering, which the server's parts read (039's
            // sample rate status, 038's name service, the event manager's path functions); they follow their functions
            // through the assigner created above.
            section.AddLast(CreateInitElement("Settings, Capabilities And Path Numbering Viewers", parameters => { PRIRORA.RalneRen.Platform.RalneRenInit.Init(PRIRORA.RalneRen.Platform.RalneRenInitFlags.SettingsViewer | PRIRORA.RalneRen.Platform.RalneRenInitFlags.CapabilitiesViewer | PRIRORA.RalneRen.Platform.RalneRenInitFlags.PathNumMapViewer); }));
            // The project server exists from here on. The DSP feedback subscription and
            // InitLocalProjectClient further down both go through Singleton<Project>.Instance.
            section.AddLast(CreateInitElement("Project Server", parameters => { Singleton<Project>.Instance.InitServer(); }));
            // Calls InsertAddin on the assigner created two elements earlier.
            section.AddLast(CreateInitElement("Connectivity", InitConnectivity));
            // The sync card service is started first, because the next element asks it to add a
            // handler.
            section.AddLast(CreateInitElement("Start Sync Card Service", parameters => { Singleton<SyncCardServiceManager>.Instance.StartSyncCardService(); }));
            section.AddLast(CreateInitElement("Sync Card Proxy Manager", parameters =>
            {
                // The same internal SurfaceId 1 is used for both the handler and the card
                // registration. The handler returned by AddSyncCardHandler is passed straight to
                // FindAdapterAndRegisterCard.
                Singleton<SyncCardAdapterManager>.Instance.FindAdapterAndRegisterCard(
                    new SurfaceId(ConnectivityMode.Internal, 1),
                    Singleton<SyncCardServiceManager>.Instance.AddSyncCardHandler(new SurfaceId(ConnectivityMode.Internal, 1)));
            }));
            // Initialises the KVM card proxy manager. Its ClearAllGpos is later subscribed in the
            // Automation step.
            section.AddLast(CreateInitElement("KVM Card Proxy Manager", parameters => { Singleton<KvmCardProxyManager>.Instance.Initialise(); }));
            // The manager keeps itself (SnmpServiceManager.Instance) and opens its service here.
            section.AddLast(CreateInitElement("Snmp Service Manager", parameters => { new SnmpServiceManager().StartSnmpService(); }));
            // The SnmpManager built over the broadcast object store is not kept in a variable
            // here.
            section.AddLast(CreateInitElement("Snmp Manager", parameters => { new SnmpManager(BuildObjectStore.GetBroadcastObjectStore()); }));
            section.AddLast(CreateInitElement("Timecode", parameters => { TimecodeSetup.Init(); }));
            // The licence manager is initialised before the DSP engine and before pack licences
            // are applied.
            section.AddLast(CreateInitElement("Init Licence Manager", parameters => { Singleton<LicenceManager>.Instance.Initialise(); }));
            section.AddLast(CreateInitElement("DSP Engine", parameters =>
            {
                // Uses the current system model and sample rate, a monitor boot image and a table
                // mapping six hardware variants to their boot images. The paths are relative and
                // use backslashes. The four trailing arguments are empty strings.
                DspEngine.Init(
                    true,
                    Singleton<SystemModel>.Instance.CurrentModel,
                    Singleton<SystemSampleRate>.Instance,
                    "DspBootCode\\Monitor.rtb",
                    new Dictionary<DspHardwareVariant, string>
                    {
                        { DspHardwareVariant.HardwareVariant6, "DspBootCode\\HardwareVariant6\\DspEngineBoot_HwVar6.rtb" },
                        { DspHardwareVariant.HardwareVariant7, "DspBootCode\\HardwareVariant7\\DspEngineBoot_HwVar7.rtb" },
                        { DspHardwareVariant.HardwareVariant12, "DspBootCode\\HardwareVariant12\\DspEngineBoot_HwVar12.rtb" },
                        { DspHardwareVariant.HardwareVariant13, "DspBootCode\\HardwareVariant13\\DspEngineBoot_HwVar13.rtb" },
                        { DspHardwareVariant.HardwareVariant14, "DspBootCode\\HardwareVariant14\\DspEngineBoot_HwVar14.rtb" },
                        { DspHardwareVariant.HardwareVariant15, "DspBootCode\\HardwareVariant15\\DspEngineBoot_HwVar15.rtb" }
                    },
                    "",
                    "",
                    "",
                    "");
            }));
            // The dialogue service is created before the client that follows.
            section.AddLast(CreateInitElement("Modal Dialogue Service", parameters => { DialogService.CreateService(); }));
            section.AddLast(CreateInitElement("Modal Dialogue Manager", parameters => { DialogClient.CreateClient(ComponentType.AudioServer); }));

            /*
            * Configuration
            */
            section.AddLast(CreateInitElement("Offline Configuration", InitOfflineConfig));
            // The ConfigImportExportInit object is not stored here.
            section.AddLast(CreateInitElement("Config Import Export", parameters => { new PRIRORA.ConfigImportExport.ConfigImportExportInit(); }));
            // Subscribes the DSP engine's connection handler to the project server's
            // command-execution state changes. The server was initialised and the DSP engine set
            // up earlier in this section.
            section.AddLast(CreateInitElement("Register Dsp Engine With Project", parameters => { Singleton<Project>.Instance.Server.Feedback.CommandExecutionStatechanged += DspEngine.DspConnectionHandler; }));
            // Sets ProjectClient, which the generic storage step on the next line reads through
            // Singleton<Project>.Instance.Client.
            section.AddLast(CreateInitElement("Local Project Client", InitLocalProjectClient));
            // Wraps the project client for the two legacy generic storage item types.
            section.AddLast(CreateInitElement("Generic Storage Legacy Project Items", parameters => { new GenericStorageProjectItemDictionary(Singleton<Project>.Instance.Client, new[] { GenericStorageProjectItemType.LegacyBeforeLoad, GenericStorageProjectItemType.LegacyLoadOnly }); }));
            section.AddLast(CreateInitProgressReporter(40));



            // The early and late composition preparation steps bracket the common audio server
            // entries added below.
            section.AddLast(CreateInitElement("Broadcast Composition Early Preparation", parameters => { BroadcastCompositionPreparation.UncheckDockingPane(); }));
            // Packs are applied with the argument false, after the licence manager was initialised
            // above.
            section.AddLast(CreateInitElement("Apply processing pack licences", parameters => { Singleton<SystemAudioProcessingPack>.Instance.ApplyPackLicences(false); }));
            AddCommonAudioServerEntriesToInitSection(section);
            section.AddLast(CreateInitElement("Broadcast Composition Late Preparation", parameters => { BroadcastCompositionPreparation.DeleteImage(); }));

            /*
             * Routing engine + Init using startup work
             */
            section.AddLast(CreateInitElement("TEngine Configuration Manager", parameters => { EngineConfigManager unused = Singleton<EngineConfigManager>.Instance; }));

            // Runs only after the DSP engine and the sync card adapter are set up, so that GPI
            // numbers registered earlier under the sub host can now be handled.
            section.AddLast(CreateInitElement("Handle pre-registered TCM Domains", parameters =>
            {
                // Trigger any events queued awaiting for DSP engine to be up and running
                Singleton<SyncCardAdapterManager>.Instance.HandleGpioPreRegisteredToIoNet(GpiSubHostDomainsFinder.Instance.GetRegisteredGpiNumbersUnderSubHost((SubHostID)GpioNameServerSubHostId));
            }));


            /*
             * Other boot up
             */
            section.AddLast(CreateInitElement("Init EmberPlus", parameters => { new TempestEmberPlusServiceManager(); }));

            /*
             * Automation
             */
            section.AddLast(CreateInitElement("Automation", parameters =>
            {
                CueManager unused = Singleton<CueManager>.Instance; //Must call to make sure it inits based on Project's submitted Cues
                Singleton<CueManager>.Instance.ProjectClearGpioClearTempBodge += Singleton<SyncCardAdapterManager>.Instance.ClearAllGpos; //ClearGpio but store all gpos like GpioMute, GpioCue (until reboot) to avoid terrible bodge where Gpios turn off!
                Singleton<CueManager>.Instance.ProjectClearGpioClearTempBodge += Singleton<KvmCardProxyManager>.Instance.ClearAllGpos; //ClearGpio but store all gpos like GpioMute, GpioCue (until reboot) to avoid terrible bodge where Gpios turn off!
            }));

            section.AddLast(CreateInitElement("Event Management", parameters =>
            {
                // The helper is constructed without being kept.
                new EventManagerHelperAssignerFunctions();
                // The event manager's IO actions go to the cue manager, which the Automation
                // element before this one has already created.
                Singleton<EventManager>.Instance.IOActionProvider = Singleton<CueManager>.Instance;
                // A new EventManagerPathAccess is assigned as the path accessor.
                Singleton<EventManager>.Instance.PathAccessor = new EventManagerPathAccess();
            }));

            // The status bar and PSU listeners are initialised after the event manager has been
            // wired up.
            section.AddLast(CreateInitElement("Initialise EM StatusBar Listener", parameters => { Singleton<StatusBarMessageListener>.Instance.Init(); }));
            section.AddLast(CreateInitElement("Initialise EM PSU Listener", parameters => { Singleton<PsuStatusListener>.Instance.Init(); }));

            // Presets are initialised after automation and event management.
            section.AddLast(CreateInitElement("Presets", parameters => { Singleton<PresetManager>.Instance.Init(); }));
            section.AddLast(CreateInitElement("CopyManager", parameters => { new CopyManager(); }));

            section.AddLast(CreateInitElement("Data Transfer Functions", parameters => { Singleton<DataTransferFunctions>.Instance.Init(new DataTransferProgressReporter(), new DataTransferStackDumper()); }));
            // Reading the instance is enough to create ControlSettings. The value is discarded.
            section.AddLast(CreateInitElement("Export Functions", parameters => { ControlSettings unused = Singleton<ControlSettings>.Instance; }));
            section.AddLast(CreateInitElement("Brightness Settings", parameters => { Singleton<BrightnessSettingManager>.Instance.Init(); }));
            section.AddLast(CreateInitElement("LayerBank Settings", parameters => { Singleton<LayerBankSettingManager>.Instance.Init(); }));

            section.AddLast(CreateInitProgressReporter(70));

            // This is the second timecode step; TimecodeSetup.Init ran much earlier in the
            // section.
            section.AddLast(CreateInitElement("Timecode Settings", parameters => { TimecodeSetup.LateInit(); }));

            section.AddLast(CreateInitElement("Init system time management (NTP, date/time update etc.)",
                parameters =>
                {
                    // The system time functions are registered with the assigner first, then the
                    // console commands that act on SystemTimeManager are added.
                    SystemTimeManager.MakeAssignerFunctions();
                    AddSystemTimeCommands();
                }
            ));

            // Access control is initialised after system time management.
            section.AddLast(CreateInitElement("Init Access Control management", parameters => { Singleton<AccessControlManager>.Instance.Initialise(); }));

            section.AddLast(CreateInitElement("Kvm Control Manager", parameters => { new KvmControlManager(); }));
            section.AddLast(CreateInitElement("Tsl Umd", parameters => { TslUmdManager.Initialise(); }));
            section.AddLast(CreateInitElement("CSGS/USGS Load", parameters =>
                                                                     {
                                                                         // Console storage is loaded before user storage.
                                                                         ConsoleStorageGenericStorage.LoadValuesFromFile();
                                                                         UserStorageGenericStorage.LoadValuesFromFile();
                                                                     }
                                                ));
            // The last main element marks the project client ready for load, after every manager
            // above has been set up.
            section.AddLast(CreateInitElement("Project Set Ready For Load", parameters => { Singleton<Project>.Instance.SetClientReadyForLoad(); }));
        }


        /// <summary>
        /// Fills the mid-end section. It starts the name service, raises process priority, starts
        /// the cue and event manager threads, opens the authentication service and sets up patch
        /// routing.
        /// </summary>
        private void AddMidEndInitElements(InitSection section)
        {
            // StartNameService goes through AudioServerAssigner, so it depends on InitAssigner
            // from the main section.
            section.AddLast(CreateInitElement("Start Name Service", StartNameService));
            // Raises the whole process to AboveNormal priority once the main section has finished.
            section.AddLast(CreateInitElement("Set Process Priority", parameters => { System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.AboveNormal; }));
            // The cue manager created in the Automation element only starts its threads here.
            section.AddLast(CreateInitElement("Start Cue Manager checking for changes", parameters => Singleton<CueManager>.Instance.StartThreads()));
            section.AddLast(CreateInitElement("Start Event Manager threads", parameters => Singleton<EventManager>.Instance.StartThreads()));
            section.AddLast(CreateInitElement("Configure Authentication Service", parameters =>
            {
                //Add all network displays
                AuthenticationDatabase.Instance.SetAutoConnectForComponentType(NetworkComponentType.NetworkDisplay);

                // Auto-connect is enabled for network displays and for every meter bridge screen
                // type before the service starts.
                foreach (NetworkComponentType type in NetworkComponentTypeHelper.GetMeterBridgeScreenNetworkComponentTypes())
                {
                    AuthenticationDatabase.Instance.SetAutoConnectForComponentType(type);
                }

                // Started only after all auto-connect types have been set.
                AuthenticationDatabase.Instance.StartAuthenticationService();
            }));

            // The option is read when the section is built, so the element is either added or left
            // out for the whole run.
            if (Options.Options.HasProductionAutomation)
            {
                section.AddLast(CreateInitElement("Enable Production Automation", parameters => { ProdAutoSystem.TheSystem.InitConnection(); }));
            }
            section.AddLast(CreateInitElement("Init Patch Routing", parameters => { new PatchRoutingInit(); }));
        }

        #endregion

        #region private thread methods

        /// <summary>
        /// Handles offline configuration imports. The project server is cleared with a blocking
        /// call only when the imported client types include AudioDatabase or TempestEngine; other
        /// imports leave it untouched.
        /// </summary>
        private void OnImportToClientsStarted(object sender, ConfigImportEventArgs e)
        {
            /*
                * 
                * Whenever changes are written to the server from the Offline Configuration folder all
                * clients must clear all from memory and load what is then on the server.
                */

            if (e.ClientTypes.Contains(ClientDataType.AudioDatabase) || e.ClientTypes.Contains(ClientDataType.TempestEngine))
            {
                Singleton<Project>.Instance.Server.BlockingClearAll();
            }
        }

        /// <summary>
        /// Adds a "systemTIME" command level with two commands to the console interpreter. It runs
        /// inside the system time init element, after the assigner functions are made.
        /// </summary>
        private static void AddSystemTimeCommands()
        {
            var systemTimeLevel = new CmdLevel("systemTIME", "System Clock Diagnostics");
            systemTimeLevel.AddCmd(new Cmd("ToggleNtpSynchStatus", "updates current date and time from NTP server", ToggleNtpSync));
            // The mandatory argument is named "address", which is the key SetNtpServerIp reads
            // back.
            systemTimeLevel.AddCmd(new Cmd("SETntpserverIP", "set IP address of NTP server", SetNtpServerIp, new MandatoryArgument("address", "address")));
            Singleton<Interp>.Instance.AddCmd(systemTimeLevel);
        }

        #endregion

        /// <summary>
        /// Reads the "address" argument and stores the string as typed, with no parsing in this
        /// method.
        /// </summary>
        private static void SetNtpServerIp(UserArgumentValues values)
        {
            string address;
            values.GetValueForArgument("address", out address);
            SystemTimeManager.TheInstance.NtpServerIpAddress = address;
        }
        /// <summary>
        /// Inverts the current NTP sync flag and then prints the value read back after the change.
        /// </summary>
        private static void ToggleNtpSync()
        {
            SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled = !SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled;
            Console.WriteLine("Syetem time NTP sync is now {0}", SystemTimeManager.TheInstance.SyncSystemTimeToNtpEnabled);
        }
        #region public methods

        /// <summary>
        /// Returns as soon as the background task has been started. Progress is split three ways:
        /// project save progress is scaled to 80, safe shutdown gets 10, and completion gets the
        /// last 10.
        /// </summary>
        protected override void DoBeginShutDownTasks(object sender, EventArgs eventArgs)
        {
            //Do base work
            base.DoBeginShutDownTasks(sender, eventArgs);

            //Our progress event combiner wants to output to 80% max, and the beginshutdown progress combiner wants to output to 100%
            var projectProgressForwarder = new ProgressEventForwarder(LifetimeManagement.OnBeginShutDownProgressCombiner, 80);
            // Background save progress of the project server is forwarded into the shutdown
            // combiner.
            Singleton<Project>.Instance.Server.BackgroundCtrl.BgndSaveProgressChanged += projectProgressForwarder.UpdateProgress;

            //Reserver 10% for the task completion, and then 10% (the last 10%) for the rest
            var safeShutdownReporter = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(10);
            // Reaching 100 on this reporter at the end of the task signals that the shutdown work
            // is complete.
            var completionReporter = LifetimeManagement.OnBeginShutDownProgressCombiner.RegisterProgressReporter(10);

            //Off the main thread we go and wait for the project to finish saving
            Task.Run(() =>
            {
                try
                {
                    // The thread's debug name is cleared in the finally block whether or not the
                    // work succeeds.
                    ThreadManager.AddAndSetDebugName("DoBeginShutdownTasks");

                    //Final background check & save saves out anything on the client that hasn't yet been saved:
                    Singleton<Project>.Instance.Server.BackgroundCtrl.DoFinalBackgroundCheckAndSave();

                    // SafeShutdown reports through its own reporter. It runs after the final save
                    // and before the DSP reboot.
                    new SafeShutdown(LifetimeManagement.OnBeginShutDownProgressCombiner, safeShutdownReporter).RunCommands();

                    // Reboot DSP computers last to avoid a race between DSP shutting down and AS shutting down
                    AudioEngine.Instance.RebootDspComputers();

                    //Pause for just long enough to let the rebooting happen:
                    Thread.Sleep(1000);

                    //Enable shutdown - to avoid a race condition where the Container quits when we have still
                    //not let it know we are doing some work
                    LifetimeManagement.OnBeginShutDownProgressCombiner.UpdateProgress(completionReporter, 100);
                }
                catch (Exception exception)
                {
                    // Exceptions are traced. They are rethrown only when
                    // UnhandledExceptionsTerminateProcess is set. Otherwise they are absorbed, and
                    // the completion reporter is never set to 100.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "DoBeginShutDownTasks: Exception: {0}", exception);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        #endregion
        #region workarounds

        /// <summary>
        /// Creates the assigner as the AudioServer component. Connectivity and the name service
        /// later read it through the AudioServerAssigner property.
        /// </summary>
        private void InitAssigner(InitParameters parameters)
        {
            Assigner = new AudioServerAssigner(ComponentType.AudioServer);
        }

        #endregion

        /// <summary>
        /// Needs InitAssigner to have run; otherwise the property is null.
        /// </summary>
        private void InitConnectivity(InitParameters parameters)
        {
            AudioServerAssigner.InsertAddin();
        }

        private void InitOfflineConfig(InitParameters parameters)
        {
            OfflineConfigEngine.Init();
            // The handler is attached right after the engine is initialised, so imports to clients
            // clear the project server as described in OnImportToClientsStarted.
            OfflineConfigEngine.Instance.ImportToClientsStarted += OnImportToClientsStarted;
        }

        private void InitLocalProjectClient(InitParameters parameters)
        {
            // Client settings are passed to the project, and the resulting client is kept in
            // ProjectClient.
            BroadcastAudioServerClientInit settings = new BroadcastAudioServerClientInit();
            Singleton<Project>.Instance.InitClient(settings);
            ProjectClient = Singleton<Project>.Instance.Client;

        }
        private void StartNameService(InitParameters parameters)
        {
            // Starts the name service on the assigner's master connectivity. This runs in the
            // mid-end section, after InitConnectivity has inserted the add-in.
            AudioServerAssigner.MasterConnectivity.InitNameService();
        }
    }
}
