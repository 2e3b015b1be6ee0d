/*
 * Sets up the startup of a console application by filling the base class's init sections with
 * named steps and giving them parameters. ConfigureInitOrder fills the begin section through
 * LoadProcess and the main section through SortAddin. It builds a new "MidEnd" section through
 * ViewDrive, places it in the end section, and then adds one more end-section step through
 * DetachPciture. The steps run in list order, and several depend on earlier ones: the project
 * client must be set before it is read, and the view controller must be created before its
 * Initialise call. CreateAssigner supplies the ImageLoader that AttachStore later casts back for
 * the steps that need it.
 */
#region

using System.Collections.Generic;
using PRIRORA.GUICommon;
using PRIRORA.ApplicationViewController;
using PRIRORA.AssignerLib;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.ConsoleIO;
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.Frontpanel.Broadcast.Helper;
using PRIRORA.Frontpanel.Broadcast.Utils;
using PRIRORA.FrontPanel.Helper;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.FrontPanel.Shared.Automation;
using PRIRORA.FrontPanel.Shared.FftOverlay;
using PRIRORA.FrontPanel.Shared.FlipToFader;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.FrontPanel.Shared.Helper;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.FrontPanel.Shared.ScreenDuplication;
using PRIRORA.GenericFunctionLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Snmp;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ProjectLib;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform.HardwareMonitorLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.TempestUtils;
using PRIRORA.UIConfig;
using PRIRORA.ModalDialogLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.UtilsLib;
using PRIRORA.StatusStrip.Utils;

#endregion

namespace BroadcastFrontPanel
{
    /// <summary>
    /// Startup host for the front panel process. It only adds and orders init steps and parameters;
    /// the base class runs them.
    /// </summary>
    internal class FormStream : PriroraConsoleApp
    {
        #region Constructors

        public FormStream()
        {
            // Static meter refresh interval of 40 ms, which is 25 updates per second. It is set
            // when the object is constructed.
            MeterSettings.MeterUpdateMs = 40;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Casts the base Assigner with "as", so it yields null if no assigner is set yet or if it
        /// is not an ImageLoader. Callers dereference it straight away, so they must run after the
        /// assigner exists.
        /// </summary>
        private ImageLoader AttachStore
        {
            get
            {
                return Assigner as ImageLoader;
            }
        }

        /// <summary>
        /// Order of the build matters. The base call comes first because the later
        /// AddAfter("StartGarbageTest") and AddBefore("OpenAssignerService") lookups name elements
        /// that this class never adds. Those elements must already be in the end section.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();

            this.LoadProcess(this.GetConsoleAppBeginInitSection());

            this.SortAddin(this.GetConsoleAppMainInitSection());

            // The new section is empty until ViewDrive fills it. It is then spliced in as one
            // unit.
            InitSection midEnd = new InitSection("BroadcastFrontPanelApp.MidEnd", false);
            this.ViewDrive(midEnd);
            // Every MidEnd step, including authentication and connection manager start-up, runs
            // directly after the "StartGarbageTest" element.
            this.GetConsoleAppEndInitSection().AddAfter("StartGarbageTest", midEnd);

            // Runs last, so its AddBefore sees the final contents of the end section.
            this.DetachPciture(this.GetConsoleAppEndInitSection());
        }

        /// <summary>
        /// Parameters are added after the base ones. Each key takes the form "Prefix.Name", with a
        /// prefix naming the init step it belongs to.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            this.InitParameters.AddParameter("AddConsoleInitSections.IsAssignerServer", true);
            this.InitParameters.AddParameter("AddConsoleInitSections.HasProjectClient", true);
            this.InitParameters.AddParameter("AddConsoleInitSections.HasTelnetAccessControl", true);

            // Six server locations are listed. The assigner does not wait for these clients before
            // it continues.
            this.InitParameters.AddParameter("Assigner.DontWaitForTheseAssignerClients", new List<ServerLocation> { ServerLocation.ImageLoader1, ServerLocation.ImageLoader2, ServerLocation.FrontPanel, ServerLocation.Eliot, ServerLocation.PEB, ServerLocation.Cpp });

            this.InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "FrontPanel");
            // Port 23 is the standard Telnet port.
            this.InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 23);
            this.InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", true);
            this.InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.AdaptersOnDisk);
            this.InitParameters.AddParameter("DetectNetworkAdapters.SaveAdapterSelectionOnDisk", true);
            this.InitParameters.AddParameter("DisplaySystemInformation.Required", true);
            this.InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.BroadcastFrontPanel);
            this.InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", "TempestBroadcast.BroadcastFrontPanel");
            this.InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", false);

            // Memory limits must be long literals because they exceed int range. The three
            // thresholds step down from maximum to high to normal.
            this.InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 7086696038L);
            this.InitParameters.AddParameter("GarbageTest.HighMemoryUse", 5315022028L);
            this.InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 3543348019L);
            // 100 × 1024 × 1024 = 104,857,600 bytes, which is 100 MiB. The GC delta on the next
            // line is 400 MiB in the same way.
            this.InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 100L * 1024 * 1024);
            this.InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 400L * 1024 * 1024);
        }

        /// <summary>
        /// The step exists only for the side effects of the constructor. The new object is not
        /// stored here.
        /// </summary>
        private void FindComponent(InitParameters values)
        {
            new PhysicalModelManager();
        }

        /// <summary>
        /// Fills the begin section. Most steps are appended, but a few are placed relative to named
        /// elements so that their run order does not depend on the order of the calls below.
        /// </summary>
        private void LoadProcess(InitSection initSection)
        {
            // AddFirst makes the host name check run before anything else in this section,
            // including any elements the base class added.
            initSection.AddFirst(this.CreateInitElement("Check For Correct Host Name", delegate(InitParameters values) { HostNameUtils.Instance.CheckForCorrectHostName(); }));
            initSection.AddLast(this.CreateInitElement("ScreenConfiguration", delegate(InitParameters values) { new ScreenConfiguration(); }));
            // Machine ranks for the network group are set up here, ahead of "RalneRen", which
            // depends on the rank.
            initSection.AddLast(this.CreateInitElement("ConfigureNetworkGroupSettings", this.AddMethod));
            initSection.AddLast(this.CreateInitElement("InitialiseAssigner", base.InitialiseAssigner));
            // Placed immediately before "InitialiseAssigner" so that both groups of event-argument
            // types are registered before the assigner starts.
            initSection.AddBefore("InitialiseAssigner", this.CreateInitElement("RegisterKnownTypes", this.ChangeDomain));
            initSection.AddLast(this.CreateInitElement("RalneRen", delegate(InitParameters values) { RalneRenInit.Init(RalneRenInitFlags.Base | RalneRenInitFlags.HistoryDatabaseEnabled | RalneRenInitFlags.DataLogger | RalneRenInitFlags.MessageLogging); }));
            // Connectivity goes in just before "RalneRen". The physical model manager is then
            // inserted between the two, so the run order is Connectivity, physical model manager,
            // RalneRen.
            initSection.AddBefore("RalneRen", this.CreateInitElement("Connectivity", delegate(InitParameters values) { Connectivity.Instance.Init(); }));
            initSection.AddBefore("RalneRen", this.CreateInitElement("CreatePhysicalModelManager", this.FindComponent));
            initSection.AddLast(this.CreateInitElement("ScreenDuplicationConfig", delegate(InitParameters values) { new ScreenDuplicationConfig(); }));
            initSection.AddLast(this.CreateInitElement("Project Client", this.LoadToolbox));
            // Reads this.ProjectClient, which the "Project Client" step just above assigns.
            // Swapping the two steps would pass the value held before that assignment.
            initSection.AddLast(this.CreateInitElement("Generic Storage Project Items", delegate(InitParameters values) { new GenericStorageProjectItemDictionary(this.ProjectClient); }));
            initSection.AddLast(this.CreateInitElement("Call To Screen", delegate(InitParameters values) { new CallToScreenManager(); }));
            initSection.AddLast(this.CreateInitElement("Modal Dialogue Client", delegate(InitParameters values) { DialogClient.CreateClient(ComponentType.FrontPanel); }));
            initSection.AddLast(this.CreateInitElement("Assigner Connectivity", this.PrintTreeNode));
            initSection.AddLast(this.CreateInitElement("Hardware Monitor", delegate(InitParameters values) { HardwareMonitor.Instance.Init(); }));
            initSection.AddLast(this.CreateInitElement("Soft Key Function Group Manager", delegate(InitParameters values) { new SoftKeyFunctionGroupManager(); }));
            initSection.AddLast(this.CreateInitElement("Tile Setup Functions", delegate(InitParameters values) { TileSetupFunctions.MakeFunctions(); }));
            initSection.AddLast(this.CreateInitElement("Snmp Configuration", delegate(InitParameters values) { new SnmpConfiguration(); }));
            initSection.AddLast(this.CreateInitElement("Snmp Manager", delegate(InitParameters values) { new SnmpManager(); }));
            initSection.AddLast(this.CreateInitElement("Layer Manager", delegate(InitParameters values)
            {
                // The flags are assigned before the instance is used. The set includes
                // LayerUpdatingPaused together with the meter, transmitter, input and channel
                // strip options.
                LayerManager.Flags = LayerManagerFlags.LayerUpdatingPaused | LayerManagerFlags.CheckForMetersEnabled | LayerManagerFlags.TransmitterModeSetupEnabled | LayerManagerFlags.ConsoleInputSelectionEnabled | LayerManagerFlags.ChannelStripSelectionEnabled;
                LayerManager.Instance.RegisterQueryManager(QueryManager.Instance);
                LayerManager.Instance.SetupTileLayers();
            }));
            initSection.AddLast(this.CreateInitElement("MuteGroupingMasterSetupManager", delegate(InitParameters values) { MuteGroupingMasterSetupManager.Instance.Init(); }));
            initSection.AddLast(this.CreateInitElement("Init Master Fader Setup Functions", delegate(InitParameters values) { new SelectSwitchFunctionAssignment("MasterFaderSetup", "MasterFaderPath"); }));
            initSection.AddLast(this.CreateInitElement("Init Focus Fader Setup Functions", delegate(InitParameters values) { new SelectSwitchFunctionAssignment("FocusFaderSetup", "FocusFaderPath"); }));
            initSection.AddLast(this.CreateInitElement("Meter Settings", delegate(InitParameters values) { MeterSettings.Instance.CreateAssignerFunctions(); }));
            initSection.AddLast(this.CreateInitElement("Mouse & Touch Settings Storage", delegate(InitParameters values) { MouseTouchSettingsStorage.Instance.CreateAssignerFunctions(); }));
            initSection.AddLast(this.CreateInitElement("Create Shutdown Functions", delegate(InitParameters values) { SystemShutdownFunctions.CreateShutdownFunctions(); }));
            // Progress reports are spread over the sections at 20, 40 and then 80 (in ViewDrive).
            initSection.AddLast(this.CreateInitProgressReporter(20));
            initSection.AddLast(this.CreateInitElement("Create Automation Generic Functions", delegate(InitParameters values) { AutomationGenericFunctionManager.MakeFunctions(); }));
            initSection.AddLast(this.CreateInitElement("MasterSelectedPath", delegate(InitParameters values) { MasterSelectedPath.Instance.Initialise(); }));
            initSection.AddLast(this.CreateInitElement("Master Fader Path", delegate(InitParameters values) { MasterFaderPath.Instance.Initialise(); }));
            initSection.AddLast(this.CreateInitElement("Focus Fader Path", delegate(InitParameters values) { FocusFaderPath.Instance.Initialise(); }));
            initSection.AddLast(this.CreateInitElement("Flip To Fader Manager", delegate(InitParameters values) { new FlipManager(); }));
            // Uses the rootWindow field as the second argument to the spill manager.
            initSection.AddLast(this.CreateInitElement("ChannelViewSpillManager", this.RegisterActivator));
            // Reading the singleton is enough to create the path lock manager. The discard only
            // forces the access.
            initSection.AddLast(this.CreateInitElement("Path Lock Manager", delegate(InitParameters values) { _ = PathLockManager.Instance; }));
            initSection.AddLast(this.CreateInitElement("Rack Element Label Functions", delegate(InitParameters values) { new RackElementLabelFunctions(); }));
            initSection.AddLast(this.CreateInitElement("FX Slots Selected Regularity Regular Function", delegate(InitParameters values) { new SelectedRegularityRegularFunction("FXSlots.SelectedRegular", AssignerRegularity.Prefers, 0, 0); }));
            initSection.AddLast(this.CreateInitElement("Automation Scene Fire Functions", delegate(InitParameters values) { new FireSceneFunctions(); }));
            // Creates the view controller and stores it in wrapperToken. BuildDrive, in the end
            // section, calls Initialise on it, so this step must run first.
            initSection.AddLast(this.CreateInitElement("Create Application View Controller and Functions", this.BatchBuildAssistant));
            initSection.AddLast(this.CreateInitElement("Init Create Special Functions", delegate(InitParameters values) { SpecialFunctionBuilder.Build(AssignerFunctionLocation.TheSetupMenu); }));
            initSection.AddLast(this.CreateInitElement("Function and Control Groups", delegate(InitParameters values) { CommandService.ListDomain(); }));
            // Creates one time-of-day status bar function per valid screen, through ToggleQueue.
            initSection.AddLast(this.CreateInitElement("Status bar time is time of day functions", this.RebuildSelection));
            initSection.AddLast(this.CreateInitElement("Configure Monitoring Controls", delegate(InitParameters values) { MonitoringControls.MakeAssignerFunctions(); }));
            initSection.AddLast(this.CreateInitElement("Swap Manager Swap Functions", delegate(InitParameters values) { SwapManager.Instance.CreateSwapModeFunctions(); }));
            initSection.AddLast(this.CreateInitElement("TempLayerVisManager", delegate(InitParameters values) { TemporaryLayerVisibilityManager.Instance.Initialise(true, true); }));
            initSection.AddLast(this.CreateInitElement("Tile Configuration", delegate(InitParameters values) { new TileConfiguration(); }));
            initSection.AddLast(this.CreateInitElement("Focus Lock Mode Manager", delegate(InitParameters values) { new FocusLockModeManager(); }));
            initSection.AddLast(this.CreateInitElement("Store And Recall Brightness Controls", delegate(InitParameters values) { new StoreAndRecallBrightnessControls(); }));
            initSection.AddLast(this.CreateInitElement("FFT Analyser Overlay", delegate(InitParameters values) { new FftOverlayManager(); }));

            // This step is added only when surface hibernation is supported. Without it,
            // SelectToolbar never runs and versionSet stays null.
            if (Options.Options.SupportsSurfaceHibernation)
            {
                initSection.AddLast(this.CreateInitElement(
                    "Screen Power Manager And Applier", this.SelectToolbar));
            }

            initSection.AddLast(this.CreateInitElement("Small Screen Path Selector Assigner", delegate(InitParameters values) { new SmallScreenPathSelectorAssigner(); }));
            initSection.AddLast(this.CreateInitElement("Detail View Interlocking", delegate(InitParameters values) { new DetailsViewInterlockFunctions(); }));
            initSection.AddLast(this.CreateInitProgressReporter(40));
        }

        /// <summary>
        /// Fills the main section with status bar, time and initial assignment steps.
        /// </summary>
        private void SortAddin(InitSection initSection)
        {
            initSection.AddLast(this.CreateInitElement("Status Bar", delegate(InitParameters values)
            {
                // The local status bar is registered under "FrontPanel Status Bar". The combiner
                // below lists that same name among its sources.
                StatusBar.Instance.Initialise("FrontPanel Status Bar", AssignerRegularity.Prefers, 0);
                // Merges ten status bars, one for each function location, into the "Combined
                // Status" function. The audio server entry uses Whatever regularity; the other
                // nine use Prefers.
                new StatusBarCombiner(
                    new FunctionId("Combined Status", AssignerRegularity.Prefers, 0, 0),
                    new NetworkFunctionId[]
                    {
                        new NetworkFunctionId("AudioServer Status Bar", AssignerRegularity.Whatever, 0, 0, AssignerFunctionLocation.TheAudioServer),
                        new NetworkFunctionId("FrontPanel Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheFrontPanel),
                        new NetworkFunctionId("ChannelView1 Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheChannelView1),
                        new NetworkFunctionId("ChannelView2 Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheChannelView2),
                        new NetworkFunctionId("ControlSurface Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheControlSurface),
                        new NetworkFunctionId("OverviewScreen Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheOverviewScreen),
                        new NetworkFunctionId("AutomationMenu Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheAutomationMenu),
                        new NetworkFunctionId("EffectsMenu Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheEffectsMenu),
                        new NetworkFunctionId("SetupMenu Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheSetupMenu),
                        new NetworkFunctionId("MeterBridgeController Status Bar", AssignerRegularity.Prefers, 0, 0, AssignerFunctionLocation.TheMeterBridgeController)
                    });
            }));
            initSection.AddLast(this.CreateInitElement("StatusBar Reporter", delegate(InitParameters values) { StatusBarMessageReporter.Instance.Init(); }));
            initSection.AddLast(this.CreateInitElement("Create Time Of Day Function", delegate(InitParameters values) { new TimeOfDayFunction(); }));
            // Only a machine of MasterBackup rank does anything in this step (see SelectBookmark).
            initSection.AddLast(this.CreateInitElement("Configure System Time Synchronisation", this.SelectBookmark));
            initSection.AddLast(this.CreateInitElement("Make Initial Assignments", delegate(InitParameters values) { ImageEventArgs.ListDomain(); }));
        }

        /// <summary>
        /// Fills the MidEnd section, which runs after "StartGarbageTest" in the end section.
        /// </summary>
        private void ViewDrive(InitSection initSection)
        {
            // Needs AttachStore, so the assigner must already be in place.
            initSection.AddLast(this.CreateInitElement("Client Reassignment Handler", this.ChangeAction));
            initSection.AddLast(this.CreateInitElement("KeyboardInputLanguage", delegate(InitParameters values) { new KeyboardInputLanguageFunction(AssignerRegularity.Whatever, 0, 0); }));
            // The client is marked ready for load before its connectivity command handler is
            // created.
            initSection.AddLast(this.CreateInitElement("Project Client Ready For Load", delegate(InitParameters values) { Singleton<Project>.Instance.SetClientReadyForLoad(); }));
            initSection.AddLast(this.CreateInitElement("Project Client Connectivity Command Handler", delegate(InitParameters values) { Singleton<Project>.Instance.CreateClientConnectivityHandler(); }));
            initSection.AddLast(this.CreateInitProgressReporter(80));
            initSection.AddLast(this.CreateInitElement("CSGS/USGS Load", delegate(InitParameters values)
            {
                ConsoleStorageGenericStorage.LoadValuesFromFile();
                UserStorageGenericStorage.LoadValuesFromFile();
            }));
            initSection.AddLast(this.CreateInitElement("Configure Authentication", delegate(InitParameters values)
            {
                // Auto-connect is set for the ImageLoader type and for each meter bridge screen
                // type before the authentication service starts. The loop does nothing if the
                // helper returns no types.
                AuthenticationDatabase.Instance.SetAutoConnectForComponentType(NetworkComponentType.ImageLoader);
                foreach (var meterBridgeScreenComponentType in NetworkComponentTypeHelper.GetMeterBridgeScreenNetworkComponentTypes())
                {
                    AuthenticationDatabase.Instance.SetAutoConnectForComponentType(meterBridgeScreenComponentType);
                }
                AuthenticationDatabase.Instance.StartAuthenticationService();
            }));
            initSection.AddLast(this.CreateInitElement("Configure Connection Manager", delegate(InitParameters values)
            {
                // Master and MasterBackup always count as master. Backup counts only when running
                // on a console or pretending to. For example, a Backup rank off-console with no
                // pretend flag gives false. The rank is fetched up to three times.
                var isMaster = NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Master ||
                    NetworkGroupManager.Instance.GetMachineRank() == MachineRank.MasterBackup ||
                    (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.Backup &&
                     (ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole));
                NetworkConnectionManager.Instance.StartConnectionService(isMaster);
            }));
        }

        /// <summary>
        /// Inserts the view controller start just before "OpenAssignerService", after the
        /// controller was created in the begin section.
        /// </summary>
        private void DetachPciture(InitSection initSection)
        {
            initSection.AddBefore("OpenAssignerService", this.CreateInitElement("Start Application View Controller", this.BuildDrive));
        }

        /// <summary>
        /// Handler for the master system time control's DisplayChanged event. It passes the event
        /// value to the time synchroniser.
        /// </summary>
        private void DisableDeployment(object sender, ValueEventArgs e)
        {
            TimeSynchroniser.SynchroniseTimeToAudioServer(e);
        }

        /// <summary>
        /// Runs as "RegisterKnownTypes" ahead of "InitialiseAssigner".
        /// </summary>
        private void ChangeDomain(InitParameters values)
        {
            RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes();
            ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes();
        }

        /// <summary>
        /// Creates a new function object for each screen in ValidScreens. If that list is empty,
        /// nothing is created.
        /// </summary>
        private void ToggleQueue()
        {
            foreach (var screenId in StatusBarTimeDisplayFunctionSwapper.ValidScreens)
            {
                new ScreenStatusBarTimeIsTimeOfDayFunction(screenId);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Must be done early as RalneRen init depends on machine rank
        /// </summary>
        protected void AddMethod(InitParameters values)
        {
            // The audio server is resolved through the network group as the Master-rank machine,
            // and the image loader as the MasterBackup-rank machine.
            NetworkConnectionManager.Instance.SetResolveComponentUsingNetworkGroup(NetworkComponentType.AudioServer, new[] { MachineRank.Master });
            NetworkConnectionManager.Instance.SetResolveComponentUsingNetworkGroup(NetworkComponentType.ImageLoader, new[] { MachineRank.MasterBackup });
        }

        /// <summary>
        /// Each call returns a new ImageLoader. AttachStore depends on the assigner being of this
        /// type.
        /// </summary>
        protected override Assigner CreateAssigner(InitParameters parameters)
        {
            return new ImageLoader();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Starts the project client with a new ActivatorStack and then copies the resulting client
        /// into the base ProjectClient property that later steps read.
        /// </summary>
        private void LoadToolbox(InitParameters values)
        {
            Singleton<Project>.Instance.InitClient(new ActivatorStack());
            base.ProjectClient = Singleton<Project>.Instance.Client;
        }

        /// <summary>
        /// Works through AttachStore, so it runs after "InitialiseAssigner" in the same section.
        /// </summary>
        private void PrintTreeNode(InitParameters values)
        {
            this.AttachStore.ResolveDirectory();
        }

        /// <summary>
        /// Passes 16 and rootWindow, which is taken from UISizes.MaxChannelViews.
        /// </summary>
        private void RegisterActivator(InitParameters values)
        {
            Singleton<ChannelViewSpillManager>.Instance.Initialise(
                16,
                this.rootWindow);
        }

        /// <summary>
        /// The controller is stored but not initialised until BuildDrive runs in the end section.
        /// </summary>
        private void BatchBuildAssistant(InitParameters values)
        {
            this.wrapperToken = new ApplicationViewController();
        }

        private void RebuildSelection(InitParameters values)
        {
            this.ToggleQueue();
        }

        /// <summary>
        /// Builds the hibernation chain. The power state applier and brightness manager go to a
        /// ScreenStateManager, and the hibernation manager is kept in versionSet and given its
        /// external inputs. An applicator registers the "screens are hibernating" assigner
        /// function.
        /// </summary>
        private void SelectToolbar(InitParameters values)
        {
            ScreenPowerStateApplier screenPhysicalPowerStates = new ScreenPowerStateApplier();
            ScreenBrightnessManager screenBrightnessApplier = new ScreenBrightnessManager();
            ScreensAreHibernatingAssignerFunction screensAreHibernatingAssignerFunction =
                new ScreensAreHibernatingAssignerFunction(
                    "ScreensAreHibernatingAssignerFunction", AssignerRegularity.Prefers, 0, 0);
            new ScreenStateManager(screenPhysicalPowerStates, screenBrightnessApplier);
            this.versionSet = new SurfaceHibernationManager();
            new HibernationApplicator()
                .RegisterHibernator(screensAreHibernatingAssignerFunction);
            RegisterExternalHibernationInputs.RegisterInputs(this.versionSet);
        }

        private void SelectBookmark(InitParameters values)
        {
            if (NetworkGroupManager.Instance.GetMachineRank() == MachineRank.MasterBackup)
            {
                // Control bound to the SystemTime regularity. It is created only on the
                // MasterBackup rank.
                AutoEventAssignerControl masterSystemTimeCtrl = new AutoEventAssignerControl("MasterSystemTimeCtrl", AssignerRegularity.SystemTime, 0, 0);
                // The handler is attached before the assignment on the next line, so a change
                // raised once the control is assigned reaches DisableDeployment.
                masterSystemTimeCtrl.DisplayChanged += this.DisableDeployment;
                // Binds the control to the audio server's "MasterSystemTime" function.
                Assigner.TheAssigner.AssignByName(masterSystemTimeCtrl, "MasterSystemTime", AssignerRegularity.Whatever, 0, 0, AssignerFunctionLocation.TheAudioServer);
            }
        }

        private void ChangeAction(InitParameters values)
        {
            // Watches the assigner client for ImageLoader0 and reports through the modal dialog
            // manager.
            new ClientReassignmentStatusHandler(this.AttachStore.ClientForServerLocation(ServerLocation.ImageLoader0), Singleton<ModalDialog>.Instance.DialogManager);
        }

        /// <summary>
        /// Throws if wrapperToken was never created, which happens when BatchBuildAssistant has not
        /// run.
        /// </summary>
        private void BuildDrive(InitParameters values)
        {
            this.wrapperToken.Initialise();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Set only by SelectToolbar, so it is null unless surface hibernation is supported.
        /// </summary>
        private SurfaceHibernationManager versionSet;
        /// <summary>
        /// Created in the begin section by BatchBuildAssistant and initialised in the end section
        /// by BuildDrive.
        /// </summary>
        private ApplicationViewController wrapperToken;

        /// <summary>
        /// Read by RegisterActivator when the channel view spill manager is initialised.
        /// </summary>
        public readonly int rootWindow = UISizes.MaxChannelViews;
        #endregion
    }
}
