/*
 * Builds and starts the WPF Channel View application on the PriroraWpfApp framework by filling in
 * the base class's init parameters and init sections. ConfigureInitParameters and
 * ConfigureInitOrder add keyed settings and named init elements, and the framework later runs each
 * element with those parameters. Along the way the elements create a shared ChannelViewDataRoot,
 * load it, make initial assignments, create the main window and bind the window to the root. Every
 * per-instance value comes from the instance number string reported by the start sequencer: "2"
 * selects the second-instance variants, and any other string falls back to the first-instance
 * ones.
 */
using System;
using System.ComponentModel;

namespace BroadcastChannelView
{
    sealed class ChannelViewApp : PRIRORA.RalneRen.AppInit.PriroraWpfApp
    {
        /// <summary>
        /// Created by BuildDataRoot and filled by LoadDataRoot; it stays null until the "Build Data
        /// Root" element has run, so anything that uses it must be ordered after that element.
        /// </summary>
        private ChannelViewDataRoot dataRoot;
        /// <summary>
        /// Set only by CreateMainWindow; the closing handler and
        /// RegisterWithApplicationViewController dereference it, so they depend on the window
        /// having been created first.
        /// </summary>
        private ChannelViewMainWindow menuWindow;

        public ChannelViewApp()
        {
        }

        private ChannelViewDataRoot DataRoot
        {
            get { return dataRoot; }
            set { dataRoot = value; }
        }

        private ChannelViewMainWindow MenuWindow
        {
            get { return menuWindow; }
            set { menuWindow = value; }
        }

        /// <summary>
        /// The base call runs first so that the values added here sit on top of the framework's own
        /// parameter set. Keys are "Element.Setting" strings that must match what the consuming
        /// init elements look up.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            base.InitParameters.AddParameter<bool>("AddWpfInitSections.IsAssignerServer", true);
            base.InitParameters.AddParameter<bool>("AddWpfInitSections.HasTelnetAccessControl", true);

            // The telnet prompt carries the instance number, so instance "2" gets the prompt
            // "ChannelView2" and two instances on one machine stay distinguishable.
            base.InitParameters.AddParameter<string>("InitTelnetAndSeverity.Prompt", "ChannelView" + PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString());
            // The port depends on the instance (2446 for "2", otherwise 2445), which stops two
            // running instances from binding the same telnet port.
            base.InitParameters.AddParameter<int>("InitTelnetAndSeverity.TelnetPort", GetTelnetPort());
            base.InitParameters.AddParameter<bool>("InitTelnetAndSeverity.ReadFromConsole", false);
            base.InitParameters.AddParameter<string>("InitTelnetAndSeverity.ExtraLogIdentifier", PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString());

            base.InitParameters.AddParameter<PRIRORA.NetworkUtils.Platform.DetectionScope>("DetectNetworkAdapters.DetectionScope", PRIRORA.NetworkUtils.Platform.DetectionScope.All);

            base.InitParameters.AddParameter<PRIRORA.NetworkDatabaseLib.NetworkComponentType>("StartNetworkDatabaseDiscovery.NetworkComponentType", ChannelViewApp.GetNetworkComponentType());

            base.InitParameters.AddParameter<string>("RegisterWithSystemStartSequencer.AppName", ChannelViewApp.GetAppName());
            base.InitParameters.AddParameter<bool>("RegisterWithSystemStartSequencer.HasGui", true);

            // The three memory thresholds decrease from maximum to high to normal. The two trace
            // deltas below are computed inline as 50 MiB and 200 MiB.
            base.InitParameters.AddParameter<long>("GarbageTest.MaximumMemoryUse", 1503238553);
            base.InitParameters.AddParameter<long>("GarbageTest.HighMemoryUse", 1127428915);
            base.InitParameters.AddParameter<long>("GarbageTest.NormalMemoryUse", 751619276);
            base.InitParameters.AddParameter<long>("GarbageTest.PhysicalMemoryTraceDelta", 50 * 1024 * 1024);
            base.InitParameters.AddParameter<long>("GarbageTest.GcMemoryTraceDelta", 200 * 1024 * 1024);

            base.InitParameters.AddParameter<PRIRORA.RalneRen.Platform.RalneRenInitFlags>("InitRalneRen.RalneRenInitFlags", PRIRORA.RalneRen.Platform.RalneRenInitFlags.All);
        }

        /// <summary>
        /// The base order is built first because every call below anchors on sections, and on named
        /// elements within them, that the base has already created.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();
            // RegisterKnownTypes is inserted ahead of the existing "InitialiseAssigner" element,
            // so the Dante and IONet event-argument types are registered before the assigner is
            // initialised.
            base.GetWpfAppBeginInitSection().AddBefore("InitialiseAssigner", CreateInitElement("RegisterKnownTypes", new PRIRORA.TalbeVik.InitElementImpl(RegisterKnownTypes)));

            AddBeginInitElements(base.GetWpfAppBeginInitSection());
            AddDispatcherBeginInitElements(base.GetWpfAppDispatcherBeginInitSection());
            AddNonDispatcherBeginInitElements(base.GetWpfAppNonDispatcherBeginInitSection());
            AddNonDispatcherMiddleInitElements(base.GetWpfAppNonDispatcherMiddleInitSection());
            AddNonDispatcherEndInitElements(base.GetWpfAppNonDispatcherEndInitSection());
            AddDispatcherMainInitElements(base.GetWpfAppDispatcherMainInitSection());
        }

        /// <summary>
        /// Makes the Router the endpoint master for IO components and the surface-id master, then
        /// gives the assigner control view model the shared SurfaceIdProvider singleton.
        /// </summary>
        protected override void ConfigureNetworkGroupSettings(PRIRORA.TalbeVik.InitParameters parameters)
        {
            PRIRORA.NetworkConnectionManagerLib.NetworkConnectionManager.Instance.SetEndpointMaster(PRIRORA.NetworkDatabaseLib.NetworkComponentType.IO, PRIRORA.NetworkDatabaseLib.NetworkComponentType.Router);
            PRIRORA.NetworkConnectionManagerLib.NetworkConnectionManager.Instance.SetSurfaceIdMaster(PRIRORA.NetworkDatabaseLib.NetworkComponentType.Router);
            PRIRORA.UIFramework.Assigner.AssignerControlViewModel.SetSurfaceIdProvider(PRIRORA.UtilsLib.Singleton<PRIRORA.FrontPanel.Shared.SurfaceIdProvider>.Instance);
        }

        /// <summary>
        /// The assigner is built for this instance's component type: BCV2 for instance "2" and BCV
        /// otherwise.
        /// </summary>
        protected override PRIRORA.AssignerLib.Assigner CreateAssigner(PRIRORA.TalbeVik.InitParameters parameters)
        {
            return new ChannelViewAssigner(ChannelViewApp.GetComponentType());
        }

        /// <summary>
        /// The new ServicesInit instance is not kept; constructing it is the whole action of this
        /// init element.
        /// </summary>
        private void CreateIONetServiceClients(PRIRORA.TalbeVik.InitParameters parameters)
        {
            new PRIRORA.IONet.Remote.Clients.ServicesInit();
        }

        /// <summary>
        /// Element lambdas take the parameters argument but ignore it; the ScreenConfiguration
        /// instance created here is not stored by this class.
        /// </summary>
        private void AddBeginInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddLast(CreateInitElement("ScreenConfiguration", new PRIRORA.TalbeVik.InitElementImpl(parameters => new PRIRORA.ScreenConfigurationLib.ScreenConfiguration(null))));
        }

        /// <summary>
        /// AddLast keeps the listed order, so category names and path-name presets are initialised
        /// before the Eyeconix images load. The trailing integer passed with each image category is
        /// forwarded unchanged to AddImagesFromSubDirs.
        /// </summary>
        private void AddDispatcherBeginInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddLast(CreateInitElement("Uncategorised Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.Uncategorised, 0))));
            section.AddLast(CreateInitElement("Eyeconix and Path name categories", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.CategoryNames.Instance.Init(PRIRORA.TalbeVik.SystemFilePaths.EyeconixDir))));
            section.AddLast(CreateInitElement("Path name presets", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.PredefinedPathNames.Instance.Init())));
            section.AddLast(CreateInitElement("Eyeconix Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.EyeconixImages.Instance.LoadEyeconixImages())));

            section.AddLast(CreateInitElement("FX Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.Fx, 3))));
            section.AddLast(CreateInitElement("Channel Strip Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.ChannelStrip, 1))));
            section.AddLast(CreateInitElement("Modal dialog Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.ModalDialog, 0))));
            section.AddLast(CreateInitElement("Manual Routing Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.ManualRouting, 0))));
            section.AddLast(CreateInitElement("Interop Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.Interop, 0))));
            section.AddLast(CreateInitElement("I/O Setup/Redundancy Bitmap cache", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.GUIUtils.Images.BitmapImageCache.AddImagesFromSubDirs(PRIRORA.GUIUtils.Images.BitmapImageCache.ImageCategory.IoSetup, 0))));
        }

        /// <summary>
        /// Elements run in the order added. The progress reporters at 20 and 40 bracket the work.
        /// The data root is built before the function and control groups are listed, loaded after
        /// them, and the initial assignments come only after the load.
        /// </summary>
        private void AddNonDispatcherBeginInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddLast(CreateInitProgressReporter(20));

            // The status bar is named from the component type, for example "BCV Status Bar" on
            // instance 1.
            section.AddLast(CreateInitElement("Status Bar", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.UtilsLib.Singleton<PRIRORA.StatusBarLib.StatusBar>.Instance.Initialise(string.Format("{0} Status Bar", ChannelViewApp.GetComponentType()), PRIRORA.NetworkTypes.AssignerRegularity.ImportantNoInterrupt, 0))));

            section.AddLast(CreateInitElement("MouseTouchSettings Controls", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.UtilsLib.Singleton<PRIRORA.GUICommon.MouseTouchSettingsStorage>.Instance.CreateAssignerControls())));
            // Creates the modal dialog client and hooks OnDialogOpening, so the dialog display is
            // ready before the data root is built.
            section.AddLast(CreateInitElement("Modal Dialogue Client", new PRIRORA.TalbeVik.InitElementImpl(CreateModalDialogClient)));

            // Meter data is read on the channel picked by the instance: ChannelView2 for "2",
            // ChannelView1 otherwise.
            section.AddLast(CreateInitElement("Meter Data Receiver", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.UtilsLib.Singleton<PRIRORA.MeterDataReceiverLib.MeterDataReceiver>.Instance.Init(ChannelViewApp.GetMeterDataChannel()))));
            section.AddLast(CreateInitElement("Create Meter Settings Controls", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.UtilsLib.Singleton<PRIRORA.MeterSlotsLib.MeterSettings>.Instance.CreateAssignerControls())));

            // This must stay before "Load Data Root" and "Make Initial Assignments", which call
            // into DataRoot and would hit a null reference if it were not yet built.
            section.AddLast(CreateInitElement("Build Data Root", new PRIRORA.TalbeVik.InitElementImpl(BuildDataRoot)));

            section.AddLast(CreateInitElement("Slave Soft Key Function Groups", new PRIRORA.TalbeVik.InitElementImpl(parameters => new PRIRORA.GraphicsAssignerLib.SoftKeys.SlaveSoftKeyFunctionGroups())));

            section.AddLast(CreateInitElement("Function and Control Groups", new PRIRORA.TalbeVik.InitElementImpl(parameters => ChannelViewGroups.ListDomain())));
            section.AddLast(CreateInitElement("Load Data Root", new PRIRORA.TalbeVik.InitElementImpl(LoadDataRoot)));

            section.AddLast(CreateInitElement("Make Initial Assignments", new PRIRORA.TalbeVik.InitElementImpl(MakeInitialAssignments)));

            section.AddLast(CreateInitProgressReporter(40));
        }

        /// <summary>
        /// At progress 80 the data context is set. The actual binding is posted to the dispatcher
        /// by SetDataContext.
        /// </summary>
        private void AddNonDispatcherMiddleInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddLast(CreateInitProgressReporter(80));
            section.AddLast(CreateInitElement("Set DataContext", new PRIRORA.TalbeVik.InitElementImpl(SetDataContext)));
        }

        /// <summary>
        /// AddAfter inserts next to existing elements named "OpenAssignerService" and
        /// "ShowAppWindow", so those names must already be present in this section. The IONet
        /// clients are created once the assigner service is open, and the window registers with the
        /// view controller after it has been shown.
        /// </summary>
        private void AddNonDispatcherEndInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddAfter("OpenAssignerService", CreateInitElement("SetupMenuApp.CreateIONetServiceClients", new PRIRORA.TalbeVik.InitElementImpl(CreateIONetServiceClients)));
            section.AddAfter("ShowAppWindow", CreateInitElement("Register with application view controller", new PRIRORA.TalbeVik.InitElementImpl(RegisterWithApplicationViewController)));
        }

        /// <summary>
        /// The main window is created first in this section; the keyboard and status-message
        /// windows are initialised after it.
        /// </summary>
        private void AddDispatcherMainInitElements(PRIRORA.TalbeVik.InitSection section)
        {
            section.AddLast(CreateInitElement("Create Channel View Window", new PRIRORA.TalbeVik.InitElementImpl(CreateChannelViewWindow)));
            section.AddLast(CreateInitElement("Keyboard Window Init", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.VirtualKeyboard.KeyboardWindow.Init(null))));
            section.AddLast(CreateInitElement("Status Messages Window Init", new PRIRORA.TalbeVik.InitElementImpl(parameters => PRIRORA.StatusStrip.Controls.StatusMessageHistoryWindow.Init())));
        }

        /// <summary>
        /// Registers event-argument types for Dante and IONet with the assigner; ConfigureInitOrder
        /// places this before the assigner is initialised.
        /// </summary>
        private void RegisterKnownTypes(PRIRORA.TalbeVik.InitParameters parameters)
        {
            PRIRORA.DraneNo.PriroraVendor.RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes();
            PRIRORA.ConsoleIO.ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes();
        }

        /// <summary>
        /// Creates the window with the instance number and sequencer app name, sets its title from
        /// the component type's description, and makes it the application's main window. Any
        /// failure is printed to the console and rethrown with `throw;`, which keeps the original
        /// stack trace, so init still fails.
        /// </summary>
        private void CreateMainWindow()
        {
            try
            {
                MenuWindow = new ChannelViewMainWindow(PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString(), GetAppName())
                {
                    Title = PRIRORA.UtilsLib.EnumExtensions.ToDescription(ChannelViewApp.GetComponentType())
                };

                // The handler is attached before the window becomes the main window, so any close
                // attempt passes through OnMainWindowClosing.
                MenuWindow.Closing += OnMainWindowClosing;

                base.App.MainWindow = MenuWindow;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Runs whenever a modal dialog opens. It cancels an open virtual keyboard and hides the
        /// status history window if either is visible, so neither stays on screen with the dialog.
        /// </summary>
        private static void OnDialogOpening(object sender, EventArgs e)
        {
            if (PRIRORA.VirtualKeyboard.KeyboardWindow.Instance.IsVisible)
            {
                PRIRORA.VirtualKeyboard.KeyboardWindow.CancelAnyOpenKeyboard();
            }

            if (PRIRORA.StatusStrip.Controls.StatusMessageHistoryWindow.Instance.IsVisible)
            {
                PRIRORA.StatusStrip.Controls.StatusMessageHistoryWindow.Instance.Hide();
            }
        }

        /// <summary>
        /// Decides whether the main window may really close. On a console the close is always
        /// cancelled. When started by the sequencer the window's attributes are saved, the close is
        /// handed over to the sequencer and the window close is cancelled. The alive timer stops
        /// only when neither case applies.
        /// </summary>
        private void OnMainWindowClosing(object sender, CancelEventArgs e)
        {
            if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole)
            {
                e.Cancel = true;
                return;
            }

            if (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClient.IsStartedUsingSss)
            {
                try
                {
                    // Attributes are saved only for a loaded main window. A failure here is logged
                    // and swallowed so that the stop request below still happens.
                    if (base.App.MainWindow != null && base.App.MainWindow.IsLoaded)
                    {
                        PRIRORA.GUIUtils.SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes(base.App.MainWindow.Top, base.App.MainWindow.Left, base.App.MainWindow.Width, base.App.MainWindow.Height, base.App.MainWindow.WindowState, base.App.MainWindow.WindowStyle);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to save window attributes on closing: " + ex);
                }

                // If the sequencer itself requested the shutdown, no stop request is sent back;
                // otherwise this asks the sequencer to stop this app by name.
                if (!ShutdownViaSssRequested)
                {
                    PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClient.Instance.StopApp(GetAppName());
                }

                e.Cancel = true;
            }

            // e.Cancel is still false only when the app is neither on a console nor started by the
            // sequencer, the one case where the window actually closes.
            if (!e.Cancel)
            {
                MenuWindow.StopAliveTimer();
            }
        }

        /// <summary>
        /// Maps the instance number to the sequencer id of BCV1 or BCV2. Unknown values such as "3"
        /// or an empty string fall back to BCV1, and the sibling getters below follow the same
        /// "2"-else-first-instance rule.
        /// </summary>
        private static string GetAppName()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentTypeHelper.GetSystemStartSequencerId(PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV1);

                case "2":
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentTypeHelper.GetSystemStartSequencerId(PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV2);

                default:
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentTypeHelper.GetSystemStartSequencerId(PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV1);
            }
        }

        private static int GetTelnetPort()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return 2445;

                case "2":
                    return 2446;

                default:
                    return 2445;
            }
        }
        
        /// <summary>
        /// Used for the network database discovery parameter; it picks BCV1 or BCV2 with the same
        /// fallback.
        /// </summary>
        private static PRIRORA.NetworkDatabaseLib.NetworkComponentType GetNetworkComponentType()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV1;

                case "2":
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV2;

                default:
                    return PRIRORA.NetworkDatabaseLib.NetworkComponentType.BCV1;
            }
        }

        /// <summary>
        /// This returns the ComponentType enum (BCV or BCV2), a different type from the
        /// NetworkComponentType that GetNetworkComponentType returns.
        /// </summary>
        private static PRIRORA.NetworkTypes.ComponentType GetComponentType()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return PRIRORA.NetworkTypes.ComponentType.BCV;
                case "2":
                    return PRIRORA.NetworkTypes.ComponentType.BCV2;
                default:
                    return PRIRORA.NetworkTypes.ComponentType.BCV;
            }
        }

        /// <summary>
        /// Selects the menu root item handed to the ChannelViewDataRoot constructor, which fixes
        /// the root the data tree starts from.
        /// </summary>
        private static PRIRORA.NetworkTypes.ScreenViewMenuRootItem GetScreenViewMenuRootItem()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return PRIRORA.NetworkTypes.ScreenViewMenuRootItem.ChannelView;

                case "2":
                    return PRIRORA.NetworkTypes.ScreenViewMenuRootItem.ChannelView2;

                default:
                    return PRIRORA.NetworkTypes.ScreenViewMenuRootItem.ChannelView;
            }
        }

        private static PRIRORA.MeterDataReceiverLib.MeterDataChannel GetMeterDataChannel()
        {
            switch (PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return PRIRORA.MeterDataReceiverLib.MeterDataChannel.ChannelView1;

                case "2":
                    return PRIRORA.MeterDataReceiverLib.MeterDataChannel.ChannelView2;

                default:
                    return PRIRORA.MeterDataReceiverLib.MeterDataChannel.ChannelView1;
            }
        }

        /// <summary>
        /// The display wraps the WPF application. After the dialog client is registered under this
        /// instance's component type, the display's DialogOpening event is wired to
        /// OnDialogOpening.
        /// </summary>
        private void CreateModalDialogClient(PRIRORA.TalbeVik.InitParameters parameters)
        {
            var modalDialogDisplay = new GUIFramework.ModalDialog.MainScreenAppModalDialogDisplay(base.App);
            PRIRORA.ModalDialogLib.Network.DialogClient.CreateClient(ChannelViewApp.GetComponentType(), modalDialogDisplay);
            modalDialogDisplay.DialogOpening += ChannelViewApp.OnDialogOpening;
        }

        private void BuildDataRoot(PRIRORA.TalbeVik.InitParameters parameters)
        {
            DataRoot = new ChannelViewDataRoot(ChannelViewApp.GetScreenViewMenuRootItem());
        }

        private void LoadDataRoot(PRIRORA.TalbeVik.InitParameters parameters)
        {
            DataRoot.Load();
        }

        /// <summary>
        /// Skipped in the designer. Otherwise it asks the data root to call MakeInitialAssignments
        /// on the IMakesInitialAssignments items it reaches through PerformTreeAction.
        /// </summary>
        private void MakeInitialAssignments(PRIRORA.TalbeVik.InitParameters parameters)
        {
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                return;

            DataRoot.PerformTreeAction<PRIRORA.UIFramework.Assigner.IMakesInitialAssignments>(assignments => assignments.MakeInitialAssignments());
        }

        /// <summary>
        /// This element runs in a non-dispatcher section, so the binding is posted to the UI
        /// dispatcher with BeginInvoke. It returns before the binding happens.
        /// </summary>
        private void SetDataContext(PRIRORA.TalbeVik.InitParameters parameters)
        {
            base.App.Dispatcher.BeginInvoke(new Action(ApplyDataContext));
        }

        /// <summary>
        /// Reads App.MainWindow, which CreateMainWindow assigns. The main window's DataContext
        /// becomes the shared data root, which the window's bindings then use.
        /// </summary>
        private void ApplyDataContext()
        {
            base.App.MainWindow.DataContext = DataRoot;
        }

        /// <summary>
        /// Uses MenuWindow, so it needs CreateMainWindow to have run; the init order places it
        /// after "ShowAppWindow".
        /// </summary>
        private void RegisterWithApplicationViewController(PRIRORA.TalbeVik.InitParameters parameters)
        {
            MenuWindow.RegisterWithApplicationViewController();
        }

        /// <summary>
        /// Init-element adapter: the parameters are ignored and window creation is passed to
        /// CreateMainWindow.
        /// </summary>
        private void CreateChannelViewWindow(PRIRORA.TalbeVik.InitParameters parameters)
        {
            CreateMainWindow();
        }
    }
}
