/*
 * Drives start-up of the effects menu WPF application by filling in the base application's init
 * pipeline. Parameters are set first; ConfigureInitOrder then appends or inserts named init
 * elements into sections the base class provides, and within a section AddLast keeps the listed
 * order. Two properties are shared between elements: DataRoot is built, loaded and used for
 * initial assignments in the non-dispatcher begin section, and MenuWindow is created in the
 * dispatcher main section. SetDataContext later joins the two on the UI thread. CreateAssigner
 * supplies DeviceHelper as the assigner, and the closing handler decides whether the window may
 * actually close.
 */
namespace BroadcastEffectsMenu
{
    using System;
    using System.ComponentModel;
    using System.Windows;

    using GUIFramework.ModalDialog;
    using PRIRORA.ApplicationViewController.Platform;
    using PRIRORA.ApplicationViewController.ApplicationIncludes;
    using PRIRORA.AssignerGroupsLib.GenericFunctionLib;
    using PRIRORA.AssignerLib;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkDatabaseLib.Init;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.RalneRen.AppInit;
    using PRIRORA.RalneRen.Platform;
    using PRIRORA.TalbeVik;
    using PRIRORA.TempestUtils;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UIFramework.Settings;
    using PRIRORA.UtilsLib;
    using PRIRORA.UtilsLib.Platform;
    using PRIRORA.FrontPanel.Shared;

    using PRIRORA.Effects.ViewModels.Broadcast;
    using PRIRORA.GraphicsAssignerLib;
    using PRIRORA.ModalDialogLib;
    using PRIRORA.ModalDialogLib.Network;
    using PRIRORA.MeterDataReceiverLib;
    using PRIRORA.StatusBarLib;
    using PRIRORA.GUIUtils;
    using PRIRORA.GUICommon;
    using PRIRORA.GUIUtils.Images;
    using PRIRORA.IONet.Remote.Clients;
    using PRIRORA.ScreenConfigurationLib;
    using PRIRORA.StatusStrip.Controls;
    using PRIRORA.SystemStartSequencerClientLib;
    using PRIRORA.VirtualKeyboard;

    /// <summary>
    /// Do all device-specific initialisation required by the BroadcastEffectsMenu application.
    /// </summary>
    internal sealed class DeviceTable : PriroraWpfApp
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceTable()
        { }

        #region Private Properties

        /// <summary>
        /// Gets the Main View Model
        /// </summary>
        private BitmapTree DataRoot { get; set; }

        /// <summary>
        /// Gets the Main Window of the Application
        /// </summary>
        private TemplateQueue MenuWindow { get; set; }

        #endregion

        #region Overrides of PriroraWpfApp

        /// <summary>
        /// Configures initialisation parameters.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            // sets the application to run as an assigner server
            base.ConfigureInitParameters();

            InitParameters.AddParameter<bool>("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter<bool>("AddWpfInitSections.HasTelnetAccessControl", true);

            InitParameters.AddParameter<string>("InitTelnetAndSeverity.Prompt", "EffectsMenu");
            InitParameters.AddParameter<int>("InitTelnetAndSeverity.TelnetPort", 2444);
            InitParameters.AddParameter<bool>("InitTelnetAndSeverity.ReadFromConsole", false);

            InitParameters.AddParameter<DetectionScope>("DetectNetworkAdapters.DetectionScope", DetectionScope.ControlSystemNetwork);
            InitParameters.AddParameter<NetworkComponentType>("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.BroadcastEffectsMenu);

            // UniqueAppName is also the TemplateQueue parameter and the name passed to
            // SystemStartSequencerClient.StopApp, so registration and stopping refer to the same
            // app.
            InitParameters.AddParameter<string>("RegisterWithSystemStartSequencer.AppName", UniqueAppName);
            InitParameters.AddParameter<bool>("RegisterWithSystemStartSequencer.HasGui", true);

            // The long literals make these values long. High is three quarters of Maximum and
            // Normal is half of it (1181116006 × 0.75 ≈ 885837004, × 0.5 ≈ 590558003).
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 1181116006L);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 885837004L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 590558003L);
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 52428800L);
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 209715200L);

            // The flags are combined with bitwise OR, so all five are set in one value.
            InitParameters.AddParameter<RalneRenInitFlags>("InitRalneRen.RalneRenInitFlags",
                                                                RalneRenInitFlags.ConnectToPrirora8002Server |
                                                                RalneRenInitFlags.EnableRegistryClient |
                                                                RalneRenInitFlags.UseDeviceConfigXml |
                                                                RalneRenInitFlags.UseIONetNetworkUIClient |
                                                                RalneRenInitFlags.UsingAccessControls);
        }

        /// <summary>
        /// Configures additional initialisation sections and/or elements to be performed.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            // The base configuration runs first, because the Get...Section calls below fetch
            // sections it defines, and AddAfter looks up elements by name within them.
            base.ConfigureInitOrder();

            AddBeginInitElements(GetWpfAppBeginInitSection());
            AddBitmapCacheInitElements(GetWpfAppDispatcherBeginInitSection());
            AddNonDispatcherBeginInitElements(GetWpfAppNonDispatcherBeginInitSection());
            AddNonDispatcherMiddleInitElements(GetWpfAppNonDispatcherMiddleInitSection());
            AddNonDispatcherEndInitElements(GetWpfAppNonDispatcherEndInitSection());
            AddDispatcherMainInitElements(GetWpfAppDispatcherMainInitSection());
        }

        /// <summary>
        /// Creates the device-specific implementation of the Assigner used by this application.
        /// </summary>
        protected override Assigner CreateAssigner(InitParameters parameters)
        {
            // create the Assigner
            return new DeviceHelper();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Constructing ServicesInit is the whole step; the new object is not stored.
        /// </summary>
        private void CreateIONetServiceClients(InitParameters parameters)
        {
            new ServicesInit();
        }

        private void AddBeginInitElements(InitSection section)
        {
            // Constructs ScreenConfiguration with a null argument and does not keep the instance.
            section.AddLast(CreateInitElement(
                "ScreenConfiguration",
                new InitElementImpl(state => new ScreenConfiguration(null))));
        }

        private void AddBitmapCacheInitElements(InitSection section)
        {
            // The FX category passes 3 as the second argument, while every other category here
            // passes 0.
            section.AddLast(CreateInitElement(
                "FX Bitmap cache",
                new InitElementImpl(state => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.FX, 3))));
            section.AddLast(CreateInitElement(
                "Modal dialog Bitmap cache",
                new InitElementImpl(state => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0))));
            section.AddLast(CreateInitElement(
                "Interop Bitmap cache",
                new InitElementImpl(state => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interops, 0))));
            section.AddLast(CreateInitElement(
                "Manual Routing Bitmap cache",
                new InitElementImpl(state => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ManualRouting, 0))));
            section.AddLast(CreateInitElement(
                "I/O Setup/Redundancy Bitmap cache",
                new InitElementImpl(state => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.IO, 0))));
        }

        private void AddNonDispatcherBeginInitElements(InitSection section)
        {
            // One progress reporter with 20 goes first and another with 40 goes after the last
            // element, so they bracket this section's work.
            section.AddLast(CreateInitProgressReporter(20));
            section.AddLast(CreateInitElement(
                "Status Bar", new InitElementImpl(state => Singleton<StatusBar>.Instance.Initialise("EffectsMenu Status Bar", AssignerRegularity.Common, 0))));
            section.AddLast(CreateInitElement(
                "MouseTouchSettings Controls", new InitElementImpl(state => Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls())));
            section.AddLast(CreateInitElement(
                "Modal Dialog Client", new InitElementImpl(CreateModalDialogClient)));
            section.AddLast(CreateInitElement(
                "Meter Data Receiver", new InitElementImpl(state => Singleton<MeterDataReceiver>.Instance.Init(MeterDataChannel.Transmission))));
            section.AddLast(CreateInitElement(
                "Rack Element Label Functions",
                new InitElementImpl(state => new RackElementLabelFunctions())));
            section.AddLast(CreateInitElement(
                "FX Slots Selected Regularity Regular Function",
                new InitElementImpl(state => new SelectedRegularityRegularFunction("FXSlots.SelectedRegular", AssignerRegularity.Common, 0, 0))));
            section.AddLast(CreateInitElement(
                "Function and Control Groups",
                new InitElementImpl(state => LineAttribute.ListDomain())));
            // Build, Load and Make Initial Assignments must stay in this order. LoadDataRoot and
            // MakeInitialAssignments dereference DataRoot, which is null until BuildDataRoot runs.
            section.AddLast(CreateInitElement(
                "Build Data Root",
                new InitElementImpl(BuildDataRoot)));
            section.AddLast(CreateInitElement(
                "Load Data Root",
                new InitElementImpl(LoadDataRoot)));
            section.AddLast(CreateInitElement(
                "Make Initial Assignments",
                new InitElementImpl(MakeInitialAssignments)));

            section.AddLast(CreateInitProgressReporter(40));
        }

        private void AddNonDispatcherMiddleInitElements(InitSection section)
        {
            // SetDataContext follows the reporter with 80 and only queues its work onto the
            // dispatcher.
            section.AddLast(CreateInitProgressReporter(80));

            section.AddLast(CreateInitElement(
                "Set DataContext",
                new InitElementImpl(SetDataContext)));
        }

        private void AddNonDispatcherEndInitElements(InitSection section)
        {
            // AddAfter places each element right after an element the base section already holds
            // under that name. The new steps are therefore tied to the assigner service opening
            // and the window being shown, and a renamed base element would break this placement.
            section.AddAfter("OpenAssignerService", CreateInitElement(
                "SetupMenuApp.CreateIONetServiceClients",
                new InitElementImpl(CreateIONetServiceClients)));
            // RegisterWithApplicationViewController uses MenuWindow, so it depends on
            // CreateMainWindow having already set it.
            section.AddAfter("ShowAppWindow", CreateInitElement(
                "Register with application view controller",
                new InitElementImpl(RegisterWithApplicationViewController)));
        }

        private void AddDispatcherMainInitElements(InitSection section)
        {
            // Creates MenuWindow and makes it App.MainWindow. SetDataContext's queued action and
            // RegisterWithApplicationViewController both rely on it.
            section.AddLast(CreateInitElement(
                "Create Effects Menu Window",
                new InitElementImpl(state => CreateMainWindow())));
            // KeyboardWindow and StatusMessageHistoryWindow are initialised here;
            // OnModalDialogOpening later reads their Instance properties.
            section.AddLast(CreateInitElement(
                "Keyboard Window Init",
                new InitElementImpl(state => KeyboardWindow.Init(null))));
            section.AddLast(CreateInitElement(
                "Status Messages Window Init",
                new InitElementImpl(state => StatusMessageHistoryWindow.Init())));
        }

        protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.SouthOutputAssigner, NetworkComponentType.AlphaDevice);
            NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.AlphaDevice);

            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
        }

        /// <summary>
        /// Create a new top level MainWindow object for this application, and register it as the top level application window.
        /// </summary>
        private void CreateMainWindow()
        {
            // Any construction failure is written to the console and rethrown unchanged, so the
            // init step still fails.
            try
            {
                MenuWindow = new TemplateQueue(UniqueAppName);

                // on closing, the registered App should shut down
                MenuWindow.Closing += MainWindowOnClosing;

                // let the WPF system know this is the MainWindow for this application
                App.MainWindow = MenuWindow;
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// Attached to the modal dialog display's DialogOpening event. If the keyboard is visible
        /// it is cancelled, and if the status message history window is visible it is hidden, so
        /// neither stays shown when a dialog opens.
        /// </summary>
        private static void OnModalDialogOpening(object sender, EventArgs args)
        {
            if (KeyboardWindow.Instance.IsVisible)
            {
                KeyboardWindow.CancelAnyOpenKeyboard();
            }

            if (StatusMessageHistoryWindow.Instance.IsVisible)
            {
                StatusMessageHistoryWindow.Instance.Hide();
            }
        }

        /// <summary>
        /// There are three outcomes. On a console the close is always cancelled. When started by
        /// the system start sequencer, window attributes are saved, the app is stopped through the
        /// sequencer unless a shutdown via it was already requested, and the close is cancelled.
        /// Otherwise the window closes. For example, a console run sets e.Cancel to true, so
        /// StopAliveTimer is skipped.
        /// </summary>
        private void MainWindowOnClosing(object sender, CancelEventArgs e)
        {
            // Fully qualified because ProcessUtil exists in both PRIRORA.TempestUtils and
            // PRIRORA.UtilsLib.Platform, and both namespaces are imported.
            if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole)
            {
                // stop closure
                e.Cancel = true;
            }
            else if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                try
                {
                    // Attributes are saved only for a loaded window; a null or unloaded MainWindow
                    // skips the save.
                    if (App.MainWindow != null && App.MainWindow.IsLoaded)
                    {
                        // save window attributes
                        SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes(
                        App.MainWindow.Top,
                        App.MainWindow.Left,
                        App.MainWindow.Width,
                        App.MainWindow.Height,
                        App.MainWindow.WindowState,
                        App.MainWindow.WindowStyle);
                    }
                }
                catch (Exception e1)
                {
                    // The failure is only logged, so the sequencer stop and the cancel below still
                    // happen.
                    Console.WriteLine("Failed to save window attributes on closing: " + e1);
                }

                // if we're not shutting down via Sss...
                if (!ShutdownViaSssRequested)
                {
                    // ... stop the app using Sss...
                    SystemStartSequencerClient.Instance.StopApp(UniqueAppName);
                }

                // prevent closing: Sss will restart us...
                e.Cancel = true;
            }

            // Only an uncancelled close stops the alive timer, which in this method is only the
            // non-console, non-sequencer case.
            if (!e.Cancel)
            {
                MenuWindow.StopAliveTimer();
            }
        }

        /// <summary>
        /// A single constant keeps the init parameter, the window parameter and the sequencer stop
        /// call on the same name.
        /// </summary>
        private static string UniqueAppName
        {
            get { return "TempestBroadcast.BroadcastEffectsMenu"; }
        }

        private void CreateModalDialogClient(InitParameters parameters)
        {
            // The display is built from App and handed to the dialog client before it gets the
            // opening handler.
            var dialog = new MainScreenAppModalDialogDisplay(App);
            DialogClient.CreateClient(ComponentType.BroadcastEffectsMenu, dialog);
            dialog.DialogOpening += OnModalDialogOpening;
        }

        /// <summary>
        /// DataRoot stays null until this element runs; this is its only assignment.
        /// </summary>
        private void BuildDataRoot(InitParameters parameters)
        {
            DataRoot = new BitmapTree();
        }

        /// <summary>
        /// Requires BuildDataRoot to have run earlier in the same section, or DataRoot is null
        /// here.
        /// </summary>
        private void LoadDataRoot(InitParameters parameters)
        {
            DataRoot.Load();
        }

        private void MakeInitialAssignments(InitParameters parameters)
        {
            // don't make initial assignments in design mode
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }

            // Runs MakeInitialAssignments through the tree for the IMakesInitialAssignments type,
            // on a root that LoadDataRoot has already loaded.
            DataRoot.PerformTreeAction<IMakesInitialAssignments>(a => a.MakeInitialAssignments());
        }

        /// <summary>
        /// Store the View Model as the app's DataContext.
        /// </summary>
        private void SetDataContext(InitParameters parameters)
        {
            // Queued with BeginInvoke because this element runs in a non-dispatcher section.
            // App.MainWindow must already have been set by CreateMainWindow when the queued action
            // runs, or the assignment throws on null.
            App.Dispatcher.BeginInvoke(new Action(() => App.MainWindow.DataContext = DataRoot));
        }

        private void RegisterWithApplicationViewController(InitParameters parameters)
        {
            // MenuWindow comes from CreateMainWindow; this element is placed after the
            // ShowAppWindow element.
            MenuWindow.RegisterWithApplicationViewController();
        }

        #endregion
    }
    #region Functions and Variables

    public partial class TemplateQueue : ApplicationViewMainWindow
    {
        /// <summary>
        /// Passes a fixed window name and the given parameter name to the base window.
        /// InitializeComponent loads the markup-defined part of this partial class.
        /// </summary>
        public TemplateQueue(string parameterName)
            : base("BroadcastEffectsMainWindow", parameterName)
        {
            InitializeComponent();
        }
    }
    #endregion

}
