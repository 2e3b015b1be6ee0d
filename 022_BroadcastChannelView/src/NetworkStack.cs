/*
 * Configures and orders the startup of one instance of a channel-view WPF application built on
 * PriroraWpfApp. The instance-number string from SystemStartSequencerClientUtils selects the
 * telnet port, start-sequencer name, component types, view subject and meter channel, and falls
 * back to the instance-"1" values for any other string. ConfigureInitParameters supplies named
 * settings, and ConfigureInitOrder inserts named init elements into the base class's sections.
 * Those elements share the DataRoot and MenuWindow properties: DataRoot is built, loaded, walked
 * for initial assignments and then set as the main window's DataContext, while MenuWindow becomes
 * App.MainWindow. The closing handler keeps the window open on a console or under the start
 * sequencer.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using GUIFramework.ModalDialog;
using PRIRORA.AssignerLib;
using PRIRORA.ConsoleIO;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.GUICommon;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Images;
using PRIRORA.IONet.Remote.Clients;
using PRIRORA.MeterDataReceiverLib;
using PRIRORA.MeterSlotsLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.StatusStrip.Controls;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualKeyboard;



// ReSharper disable once CheckNamespace
namespace BroadcastChannelView
{
    /// <summary>
    /// Each override and Add* helper below feeds the base application's parameter table or its
    /// ordered init sections. Nothing here starts work directly.
    /// </summary>
    internal sealed class NetworkStack : PriroraWpfApp
    {
        public NetworkStack()
        {
        }

        /// <summary>
        /// Null until the "Build Data Root" element runs. The later "Load Data Root", "Make Initial
        /// Assignments" and "Set DataContext" steps all dereference it, so they must stay after
        /// that element.
        /// </summary>
        private ViewInfo DataRoot { get; set; }
        /// <summary>
        /// Assigned only in CreateChannelViewShellWindow. The "Register with application view
        /// controller" element and MenuWindowOnClosing dereference it, so both depend on the window
        /// having been created first.
        /// </summary>
        private DiskService MenuWindow { get; set; }

        protected override void ConfigureInitParameters()
        {
            // The base parameters are added first, and the entries below are added after them.
            base.ConfigureInitParameters();

            InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddWpfInitSections.HasTelnetAccessControl", true);
            // The prompt is "ChannelView" followed by the instance string, for example
            // "ChannelView2" for instance "2".
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "ChannelView" + SystemStartSequencerClientUtils.GetAppInstanceNumAsString());
            // Each instance gets its own port from GetTelnetPortNum, so two instances on one
            // machine use 2445 and 2446.
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", GetTelnetPortNum());
            
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);
            // The same instance string is added to log output so the logs of the two instances can
            // be told apart.
            InitParameters.AddParameter("InitTelnetAndSeverity.ExtraLogIdentifier", SystemStartSequencerClientUtils.GetAppInstanceNumAsString());
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.Local);
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", GetNetworkComponentType());

            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", GetSssApplicationName());
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);

            // These three byte thresholds descend from maximum to high to normal, and a maintainer
            // changing one should keep that order.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 1503238553L);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 1127428915L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 751619276L);
            // The trace deltas are 50 × 1024 × 1024 = 52,428,800 bytes for physical memory and 200
            // × 1024 × 1024 = 209,715,200 bytes for GC memory.
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 50L * 1024 * 1024);
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 200L * 1024 * 1024);

            // The flags are combined with bitwise OR into one value, so removing a term disables
            // only that feature.
            InitParameters.AddParameter(
                "InitRalneRen.RalneRenInitFlags",
                RalneRenInitFlags.RejectIPv4 |
                RalneRenInitFlags.InitZeroconf |
                RalneRenInitFlags.InitHsdp |
                RalneRenInitFlags.InitTcp |
                RalneRenInitFlags.InitUdp |
                RalneRenInitFlags.InitSerial |
                RalneRenInitFlags.InitConsoleIo |
                RalneRenInitFlags.InitCommsTransport);
        }

        protected override void ConfigureInitOrder()
        {
            // The anchors named below (InitialiseAssigner, OpenAssignerService, ShowAppWindow) are
            // not added in this class. The base configuration is therefore run first so that they
            // exist before AddBefore or AddAfter look them up.
            base.ConfigureInitOrder();

            // Placing this before InitialiseAssigner means the Dante and IONet event-argument
            // types are registered before the assigner is initialised.
            GetWpfAppBeginInitSection().AddBefore(
                "InitialiseAssigner",
                CreateInitElement("RegisterKnownTypes", new InitElementImpl(RegisterKnownTypes)));

            // Each helper appends to a different base section, chosen by whether its work belongs
            // on the dispatcher or not.
            AddScreenConfigurationInit(GetWpfAppBeginInitSection());
            AddBitmapCacheInit(GetWpfAppDispatcherBeginInitSection());
            AddDataRootInit(GetWpfAppNonDispatcherBeginInitSection());
            AddDataContextInit(GetWpfAppNonDispatcherMiddleInitSection());
            AddServiceClientInit(GetWpfAppNonDispatcherEndInitSection());
            AddWindowInit(GetWpfAppDispatcherMainInitSection());
        }

        protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            // Slave device ids are mapped to the master device id, and the master is also named as
            // the source of surface ids.
            NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.QC3SlaveDeviceId, NetworkComponentType.QC3MasterDeviceId);
            NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.QC3MasterDeviceId);
            // The same singleton provider instance is given to AssignerControlViewModel.
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
        }

        protected override Assigner CreateAssigner(InitParameters parameters)
        {
            // The assigner is an ImageFactory keyed by this instance's component type.
            return new ImageFactory(GetComponentType());
        }

        private void CreateServicesClients(InitParameters parameters)
        {
            // The instance is not kept, so the constructor's side effects are what this step
            // relies on.
            new ServicesInit();
        }

        private void AddScreenConfigurationInit(InitSection section)
        {
            section.AddLast(CreateInitElement("ScreenConfiguration",
                new InitElementImpl(
                    _ =>
                    {
                        // The object is constructed with null and not stored.
                        new ScreenConfiguration(null);
                    })));
        }

        private void AddBitmapCacheInit(InitSection section)
        {
            // Each image category is its own named element, so a failure or slow load can be
            // identified by name. The second argument differs by category (0, 3 or 1) and is
            // passed through unchanged.
            section.AddLast(CreateInitElement(@"Uncategorised Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.UnCategorised, 0);
                    })));
            // Category names are initialised from the Eyeconix directory before the Eyeconix
            // images are loaded two elements later, and AddLast keeps that order.
            section.AddLast(CreateInitElement(@"Eyeconix and Path name categories",
                new InitElementImpl(
                    _ =>
                    {
                        CategoryNames.Instance.Init(SystemFilePaths.EyeconixDir);
                    })));
            section.AddLast(CreateInitElement(@"Path name presets",
                new InitElementImpl(
                    _ =>
                    {
                        PredefinedPathNames.Instance.Init();
                    })));
            section.AddLast(CreateInitElement(@"Eyeconix Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        EyeconixImages.Instance.LoadEyeconixImages();
                    })));
            section.AddLast(CreateInitElement(@"FX Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Fx, 3);
                    })));
            section.AddLast(CreateInitElement(@"Channel Strip Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ChannelStrip, 1);
                    })));
            section.AddLast(CreateInitElement(@"Modal dialog Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0);
                    })));
            section.AddLast(CreateInitElement(@"Manual Routing Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ManualRouting, 0);
                    })));
            section.AddLast(CreateInitElement(@"Interop Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interop, 0);
                    })));
            section.AddLast(CreateInitElement(@"I/O Setup/Redundancy Bitmap cache",
                new InitElementImpl(
                    _ =>
                    {
                        BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.IOSetup, 0);
                    })));
        }

        private void AddDataRootInit(InitSection section)
        {
            // Progress is reported at 20 before this section's work and at 40 after it. The
            // data-context section then reports 80.
            section.AddLast(CreateInitProgressReporter(20));
            section.AddLast(CreateInitElement(@"Status Bar",
                new InitElementImpl(_ =>
                {
                    // The status bar name comes from the enum name, for example
                    // "BroadcastChannelView_2 Status Bar" for instance "2".
                    Singleton<StatusBar>.Instance.Initialise(
                        $"{GetComponentType()} Status Bar",
                        AssignerRegularity.Regular,
                        0);
                })));
            section.AddLast(CreateInitElement(@"MouseTouchSettings Controls",
                new InitElementImpl(_ =>
                {
                    Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls();
                })));
            section.AddLast(CreateInitElement(@"Modal Dialogue Client",
                new InitElementImpl(_ =>
                {
                    // The dialog display is bound to App, and its DialogOpening event is wired to
                    // DisplayOnDialogOpening so open side windows are dismissed when a modal
                    // dialog appears.
                    var display = new MainScreenAppModalDialogDisplay(App);
                    DialogClient.CreateClient(GetComponentType(), display);
                    display.DialogOpening += DisplayOnDialogOpening;
                })));
            section.AddLast(CreateInitElement(@"Meter Data Receiver",
                new InitElementImpl(_ =>
                {
                    // The meter channel depends on the instance: One_MainOut for "1" and any
                    // unknown string, Two_InputMetering for "2".
                    Singleton<MeterDataReceiver>.Instance.Init(GetChannelId());
                })));
            section.AddLast(CreateInitElement(@"Create Meter Settings Controls",
                new InitElementImpl(_ =>
                {
                    Singleton<MeterSettings>.Instance.CreateAssignerControls();
                })));
            section.AddLast(CreateInitElement(@"Build Data Root",
                new InitElementImpl(_ =>
                {
                    // DataRoot is created here, after the status bar, dialog client and meter
                    // setup, and before it is loaded.
                    DataRoot = new ViewInfo(GetViewSubjectType());
                })));
            section.AddLast(
                CreateInitElement(@"Slave Soft Key Function Groups", new InitElementImpl(_ => {
                    new SlaveSoftKeyFunctionGroups();
                })));
            section.AddLast(CreateInitElement(@"Function and Control Groups",
                new InitElementImpl(_ =>
                {
                    // This runs after the soft-key groups are created and before the data root is
                    // loaded.
                    TreeNodeSerializer.UncheckDockingPane();
                })));
            section.AddLast(CreateInitElement(@"Load Data Root",
                new InitElementImpl(_ =>
                {
                    DataRoot.Load();
                })));
            section.AddLast(CreateInitElement(@"Make Initial Assignments",
                new InitElementImpl(_ =>
                {
                    // In design mode no initial assignments are made, although the data root has
                    // still been built and loaded.
                    if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                    {
                        return;
                    }

                    // The lambda is applied through PerformTreeAction to DataRoot entities typed
                    // as IMakesInitialAssignments.
                    DataRoot.PerformTreeAction<IMakesInitialAssignments>(entity => entity.MakeInitialAssignments());
                })));
            section.AddLast(CreateInitProgressReporter(40));
        }

        private void AddDataContextInit(InitSection section)
        {
            section.AddLast(CreateInitProgressReporter(80));

            section.AddLast(CreateInitElement(@"Set DataContext",
                new InitElementImpl(_ =>
                {
                    // BeginInvoke only queues the assignment onto the UI dispatcher and returns at
                    // once. The element therefore completes before DataContext is set, and
                    // App.MainWindow must be non-null by the time the queued action runs.
                    App.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        App.MainWindow.DataContext = DataRoot;
                    }));
                })));
        }

        private void AddServiceClientInit(InitSection section)
        {
            // The service clients are created immediately after the base OpenAssignerService
            // element.
            section.AddAfter("OpenAssignerService", CreateInitElement(
                "SetupMenuApp.CreateIONetServiceClients",
                new InitElementImpl(CreateServicesClients)));
            // This is anchored after ShowAppWindow and dereferences MenuWindow, so "Create Channel
            // View Window" must already have run.
            section.AddAfter("ShowAppWindow",
                CreateInitElement(@"Register with application view controller",
                    new InitElementImpl(_ => MenuWindow.RegisterWithApplicationViewController())));
        }

        private void AddWindowInit(InitSection section)
        {
            section.AddLast(CreateInitElement(@"Create Channel View Window",
                new InitElementImpl(_ =>
                {
                    // This sets MenuWindow and App.MainWindow, which the DataContext action and
                    // the view-controller registration both read.
                    CreateChannelViewShellWindow();
                })));
            section.AddLast(CreateInitElement(@"Keyboard Window Init",
                new InitElementImpl(_ =>
                {
                    // The keyboard and status-history windows are initialised here, and
                    // DisplayOnDialogOpening later reads their Instance properties.
                    KeyboardWindow.Init(null);
                })));
            section.AddLast(CreateInitElement(@"Status Messages Window Init",
                new InitElementImpl(_ =>
                {
                    StatusMessageHistoryWindow.Init();
                })));
        }

        private void RegisterKnownTypes(InitParameters parameters)
        {
            // Remote device and IONet event-argument types are registered together, before the
            // assigner starts.
            RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes();

            ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes();
        }

        private void CreateChannelViewShellWindow()
        {
            try
            {
                // The window receives the instance string and the start-sequencer name, and its
                // title is the component type's description.
                MenuWindow = new DiskService(SystemStartSequencerClientUtils.GetAppInstanceNumAsString(), GetSssApplicationName())
                {
                    Title = GetComponentType().ToDescription()
                };
                
                // The Closing handler is attached before the window is published as
                // App.MainWindow.
                MenuWindow.Closing += MenuWindowOnClosing;
                
                App.MainWindow = MenuWindow;
            }
            catch (Exception ex)
            {
                // The exception is written to the console and then rethrown with its stack intact,
                // so the init element still fails.
                Console.WriteLine(ex);

                throw;
            }
        }

        private static void DisplayOnDialogOpening(object sender, EventArgs e)
        {
            // When a modal dialog opens, any open on-screen keyboard is cancelled and a visible
            // status-history window is hidden.
            if (KeyboardWindow.Instance.IsVisible)
            {
                KeyboardWindow.CancelAnyOpenKeyboard();
            }

            if (StatusMessageHistoryWindow.Instance.IsVisible)
            {
                (StatusMessageHistoryWindow.Instance as System.Windows.Window).Hide();
            }
        }

        private void MenuWindowOnClosing(object sender, CancelEventArgs e)
        {
            // On a console the close is always cancelled, so the user cannot close the window
            // there.
            if (ProcessUtil.IsOnAConsole)
            {
                e.Cancel = true;
            }
            else
            {
                // ReSharper disable once ConvertIfStatementToSwitchStatement
                if (SystemStartSequencerClient.IsStartedUsingSss)
                {
                    try
                    {
                        // Window geometry is saved only for a loaded main window. A failure is
                        // logged and swallowed so that the stop request below still runs.
                        if (App.MainWindow != null && App.MainWindow.IsLoaded)
                        {
                            SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes(
                                App.MainWindow.Top,
                                App.MainWindow.Left,
                                App.MainWindow.Width,
                                App.MainWindow.Height,
                                App.MainWindow.WindowState,
                                App.MainWindow.WindowStyle);
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(@"Failed to save window attributes on closing: " + exception);
                    }

                    // If the shutdown did not come from the start sequencer, the sequencer is
                    // asked to stop this app by name. In both cases the close is cancelled, so the
                    // window stays open at this point.
                    if (!ShutdownViaSssRequested)
                    {
                        SystemStartSequencerClient.Instance.StopApp(GetSssApplicationName());
                    }

                    e.Cancel = true;
                }
            }

            // The alive timer is stopped only when the close goes ahead, which means the app is
            // neither on a console nor started by the start sequencer.
            if (!e.Cancel)
            {
                MenuWindow.StopAliveTimer();
            }
        }

        private static string GetSssApplicationName()
        {
            // Only "1" and "2" are recognised. Any other string, for example "3", takes the
            // instance-1 sequencer id.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.BroadcastChannelView_1);

                case "2":
                    return NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.BroadcastChannelView_2);

                default:
                    return NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.BroadcastChannelView_1);
            }
        }

        private static int GetTelnetPortNum()
        {
            // Instance "2" gets 2446, while "1" and every other string get 2445. An unknown
            // instance number would therefore share instance 1's port.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return 2445;

                case "2":
                    return 2446;

                default:
                    return 2445;
            }
        }

        private static NetworkComponentType GetNetworkComponentType()
        {
            // This follows the same mapping as GetSssApplicationName, with BroadcastChannelView_1
            // as the fallback.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return NetworkComponentType.BroadcastChannelView_1;

                case "2":
                    return NetworkComponentType.BroadcastChannelView_2;

                default:
                    return NetworkComponentType.BroadcastChannelView_1;
            }
        }

        private static ComponentType GetComponentType()
        {
            // Anything other than "2" gives BroadcastChannelView_1. The value drives the assigner,
            // the status bar name, the dialog client and the window title.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return ComponentType.BroadcastChannelView_1;

                case "2":
                    return ComponentType.BroadcastChannelView_2;

                default:
                    return ComponentType.BroadcastChannelView_1;
            }
        }
        private static ScreenViewMenuRootItem GetViewSubjectType()
        {
            // This picks which monitor's menu root ViewInfo is built for, with Monitor1 as the
            // fallback.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return ScreenViewMenuRootItem.BroadcastChannelViewMonitor1;

                case "2":
                    return ScreenViewMenuRootItem.BroadcastChannelViewMonitor2;

                default:
                    return ScreenViewMenuRootItem.BroadcastChannelViewMonitor1;
            }
        }

        private static MeterDataChannel GetChannelId()
        {
            // This is read once, when the meter data receiver is initialised, with One_MainOut as
            // the fallback.
            switch (SystemStartSequencerClientUtils.GetAppInstanceNumAsString())
            {
                case "1":
                    return MeterDataChannel.One_MainOut;

                case "2":
                    return MeterDataChannel.Two_InputMetering;

                default:
                    return MeterDataChannel.One_MainOut;
            }
        }
    }
}
