/*
 * Runs the automation menu WPF application. StoreConverter hands startup to a single
 * AutomationMenuApp, which sets init parameters, adds named init elements to the framework's init
 * sections, supplies the assigner and network mastership, and guards window closing. State flows
 * between the elements through two fields. CreateGui builds, loads and assigns the ToolbarService,
 * and RegisterWithNetwork later sets it as the main window's DataContext. CreateAutomationMenu
 * creates the window and makes it App.MainWindow, which registration after ShowAppWindow relies
 * on. Elements that read these fields must run after the ones that set them, or they dereference
 * null.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GUIFramework.ModalDialog;
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerNetworked;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Images;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.StatusStrip.Controls;
using PRIRORA.TempestUtils;
using PRIRORA.StatusBarLib;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.RalneRen.Platform;
using PRIRORA.TalbeVik;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.GUICommon;
using PRIRORA.VirtualKeyboard;
using PRIRORA.BroadcastMainScreen.AssignerConfig;
using PRIRORA.ModalDialogLib;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.UtilsLib;

namespace BroadcastAutomationMenu {
    public partial class StoreConverter : Application {
        /// <summary>
        /// Created with the Application object, so it already exists when startup fires.
        /// </summary>
        private readonly AutomationMenuApp automationMenuApp = new AutomationMenuApp();

        private AutomationMenuApp AutomationMenuApp {
            get { return automationMenuApp; }
        }

        /// <summary>
        /// Passes the Application itself plus the event arguments so the shared app base can drive
        /// initialisation.
        /// </summary>
        private void App_OnStartup(object sender, StartupEventArgs args) {
            AutomationMenuApp.AppStartup(this, sender, args);
        }
    }

    internal sealed class AutomationMenuApp : PriroraWpfApp {
        private ToolbarService applicationVm;
        private MemoryType automationMenuWindow;

        private ToolbarService ApplicationVm {
            get { return applicationVm; }
            set { applicationVm = value; }
        }

        private MemoryType AutomationMenuWindow {
            get { return automationMenuWindow; }
            set { automationMenuWindow = value; }
        }

        /// <summary>
        /// The base parameters are added first, then this app's values are added under keys named
        /// after the init step that reads them.
        /// </summary>
        protected override void ConfigureInitParameters() {
            base.ConfigureInitParameters();

            InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddWpfInitSections.HasTelnetAccessControl", true);
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "AutomationMenu");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2443);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope",
                DetectionScope.AllAddresses);
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType",
                NetworkComponentType.AutomationMenu);
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", SystemStartSequencerId);
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);

            // The comment's GB are binary: 0.7 × 1,073,741,824 = 751,619,276.8, truncated to
            // 751619276. The three thresholds descend from maximum to high to normal.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 751619276L); // 0.7 GB
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 563714457L); // 0.525 GB
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 375809638L); // 0.35 GB

            // The L on the last factor makes the product a long, like the thresholds above.
            // 50*1024*1024 = 52,428,800 bytes.
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 50*1024*1024L); // 50 MB
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 200*1024*1024L); // 200 MB
            // The flags combine bitwise into one value.
            InitParameters.AddParameter("InitRalneRen.RalneRenInitFlags",
                RalneRenInitFlags.IsWpfApp | RalneRenInitFlags.IsWindowsOs |
                RalneRenInitFlags.LogUnknownException | RalneRenInitFlags.LogUnhandledException |
                RalneRenInitFlags.RedirectUnhandledExceptions);
        }

        /// <summary>
        /// Each helper adds its elements to a different section obtained from the base, after the
        /// base order is set up.
        /// </summary>
        protected override void ConfigureInitOrder() {
            base.ConfigureInitOrder();
            CreateApplicationViewModel(GetWpfAppBeginInitSection());
            RegisterImages(GetWpfAppDispatcherBeginInitSection());
            CreateGui(GetWpfAppNonDispatcherBeginInitSection());
            RegisterWithNetwork(GetWpfAppNonDispatcherMiddleInitSection());
            RegisterWithApplicationViewController(GetWpfAppNonDispatcherEndInitSection());
            CreateAutomationMenu(GetWpfAppDispatcherMainInitSection());
        }

        protected override void ConfigureNetworkGroupSettings(InitParameters parameters) {
            // Both mastership settings name AutomationComputer1, the same type the assigner
            // requests assignments from at cross-regularity.
            NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.GpiOutputServer,
                NetworkComponentType.AutomationComputer1);
            NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.AutomationComputer1);
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
        }

        protected override Assigner CreateAssigner(InitParameters parameters) {
            // Every call returns a fresh assigner.
            return new AutomationComputer1Assigner();
        }

        private void CreateApplicationViewModel(InitSection initSection) {
            initSection.AddLast(CreateInitElement("ScreenConfiguration",
                new InitElementImpl(parameters => new ScreenConfiguration(null))));
        }

        private void RegisterImages(InitSection initSection) {
            initSection.AddLast(CreateInitElement("Automation Bitmap cache",
                new InitElementImpl(parameters => BitmapImageCache.AddImagesFromSubDirs(
                    BitmapImageCache.ImageCategory.AutomationMenuButtons, 1))));

            initSection.AddLast(CreateInitElement("Modal dialog Bitmap cache",
                new InitElementImpl(parameters =>
                    BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0))));
            initSection.AddLast(CreateInitElement("Interop Bitmap cache",
                new InitElementImpl(parameters =>
                    BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interop, 0))));
            initSection.AddLast(CreateInitElement("I/O Setup/Redundancy Bitmap cache",
                new InitElementImpl(parameters => BitmapImageCache
                    .AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Redundancy, 0))));
        }

        private void CreateGui(InitSection initSection) {
            // Progress markers of 20 and 40 bracket this section's GUI elements.
            initSection.AddLast(CreateInitProgressReporter(20));
            initSection.AddLast(CreateInitElement("Status Bar",
                new InitElementImpl(parameters => Singleton<StatusBar>.Instance.Initialise("AutomationMenu Status Bar",
                    AssignerRegularity.CrossRegularity, 0))));
            initSection.AddLast(CreateInitElement("MouseTouchSettings Controls",
                new InitElementImpl(delegate { Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls(); })));
            initSection.AddLast(CreateInitElement("Modal Dialog Client",
                new InitElementImpl(parameters => {
                    // The dialog client is created with this display. Each time a dialog opens, an
                    // open on-screen keyboard is cancelled and a visible status message history
                    // window is hidden.
                    MainScreenAppModalDialogDisplay dis = new MainScreenAppModalDialogDisplay(App);
                    DialogClient.CreateClient(ComponentType.PanelFramework, dis);
                    dis.DialogOpening += (sender, args) => {
                        if (KeyboardWindow.Instance.IsVisible) {
                            KeyboardWindow.CancelAnyOpenKeyboard();
                        }
                        if (StatusMessageHistoryWindow.Instance.IsVisible) {
                            StatusMessageHistoryWindow.Instance.Hide();
                        }
                    };
                })));
            // Must stay before "Load Data Root": Load dereferences ApplicationVm, which is null
            // until this element runs.
            initSection.AddLast(CreateInitElement("Build Data Root",
                new InitElementImpl(parameters => ApplicationVm = new ToolbarService())));
            initSection.AddLast(
                CreateInitElement("Load Data Root",
                    new InitElementImpl(delegate { ApplicationVm.Load(); })));
            initSection.AddLast(CreateInitElement("Function and Control Groups",
                new InitElementImpl(delegate { XmlFileInfo.ListDomain(); })));
            // The whole step is skipped in design mode. Otherwise MakeInitialAssignments runs
            // through the view-model tree's action for IMakesInitialAssignments, which
            // ToolbarService implements.
            initSection.AddLast(CreateInitElement("Make Initial Assignments",
                new InitElementImpl(delegate {
                    if (!PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                        ApplicationVm.PerformTreeAction<IMakesInitialAssignments>(dataViewModel => {
                            dataViewModel.MakeInitialAssignments();
                        });
                })));
            initSection.AddLast(CreateInitProgressReporter(40));
        }

        private void RegisterWithNetwork(InitSection initSection) {
            initSection.AddLast(CreateInitProgressReporter(80));
            initSection.AddLast(CreateInitElement("Set DataContext",
                new InitElementImpl(parameters => App.Dispatcher.BeginInvoke((Action) SetDataContext))));
        }

        private void SetDataContext() {
            // Needs App.MainWindow, which CreateAutomationMenuWindow sets, and ApplicationVm from
            // CreateGui. If either is missing, this throws or binds null.
            App.MainWindow.DataContext = ApplicationVm;
        }

        private void RegisterWithApplicationViewController(InitSection initSection) {
            // Inserted directly after the element named "ShowAppWindow" rather than appended.
            // AutomationMenuWindow must already exist when it runs.
            initSection.AddAfter("ShowAppWindow",
                CreateInitElement("Register with application view controller",
                    new InitElementImpl(delegate { AutomationMenuWindow.RegisterWithApplicationViewController(); })));
        }

        private void CreateAutomationMenu(InitSection initSection) {
            // Order within the section: the window first, then keyboard and status message history
            // initialisation.
            initSection.AddLast(CreateInitElement("Create Automation Menu Window",
                new InitElementImpl(parameters => CreateAutomationMenuWindow())));
            initSection.AddLast(CreateInitElement("Keyboard Window Init",
                new InitElementImpl(parameters => KeyboardWindow.Init(null))));
            initSection.AddLast(CreateInitElement("Status Messages Window Init",
                new InitElementImpl(parameters => StatusMessageHistoryWindow.Init())));
        }

        private void CreateAutomationMenuWindow() {
            try {
                AutomationMenuWindow = new MemoryType(SystemStartSequencerId);
                // The closing guard is attached before the window becomes App.MainWindow.
                AutomationMenuWindow.Closing += OnCancelClosingAutomationMenu;
                App.MainWindow = AutomationMenuWindow;
            }
            catch (Exception exc) {
                // The exception is logged to the console, then rethrown with throw; so the
                // original stack trace is kept and initialisation still sees the failure.
                Console.WriteLine(exc);
                throw;
            }
        }

        /// <summary>
        /// Decides whether a close request proceeds. On a console it is always cancelled. When
        /// started by the start sequencer, the window geometry and state are saved if possible. The
        /// sequencer is then asked to stop this app unless it already requested shutdown, and the
        /// close is still cancelled. Only in the remaining case can the window close, and its alive
        /// timer is stopped.
        /// </summary>
        private void OnCancelClosingAutomationMenu(object sender, System.ComponentModel.CancelEventArgs args)
        {
            if (ProcessUtil.IsOnAConsole) {
                args.Cancel = true;
                return;
            }

            if (SystemStartSequencerClient.IsStartedUsingSss) {
                try {
                    // Saving is skipped while there is no main window or it is not yet loaded.
                    if (App.MainWindow != null && App.MainWindow.IsLoaded) {
                        SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes(App.MainWindow.Top,
                    App.MainWindow.Left, App.MainWindow.Width, App.MainWindow.Height, App.MainWindow.WindowState, App.MainWindow.WindowStyle);
                      }
                }
                catch (Exception ex)
                {
                    // A failed save is only logged, so the StopApp request and the cancel below
                    // still happen.
                    Console.WriteLine("Failed to save window attributes on closing: " + ex);
                }
                if (!ShutdownViaSssRequested) {
                    SystemStartSequencerClient.Instance.StopApp(SystemStartSequencerId);
                }
                args.Cancel = true;
                return;
            }
            // Another Closing handler may already have cancelled. In that case the alive timer
            // keeps running.
            if (!args.Cancel) {
                AutomationMenuWindow.StopAliveTimer();
            }
        }

        /// <summary>
        /// Computed from the AutomationMenu component type on every access. The same id goes to
        /// init parameters, the window constructor and StopApp.
        /// </summary>
        private static string SystemStartSequencerId {
            get { return NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.AutomationMenu); }
        }
    }
}
