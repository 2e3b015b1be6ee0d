/*
 * Runs the automation menu as a WPF application by handing startup to AutomationMenuApplication,
 * which plugs settings and steps into the base init framework. ConfigureInitParameters supplies
 * keyed settings, ConfigureInitOrder adds named init elements to sections the base class provides,
 * and the network and assigner overrides configure shared connection singletons and create the
 * AutomationMenuAssigner. The init elements share the DataRoot and MenuWindow fields: the data
 * root is built, loaded and given its initial assignments, the window is created, and the root
 * later becomes the window's DataContext. The window's Closing handler decides whether a close may
 * go ahead, depending on how the process was started.
 */
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.RalneRen.AppInit;
using PRIRORA.StatusBarLib;
using PRIRORA.GUICommon;
using PRIRORA.GUIUtils.Images;
using PRIRORA.TalbeVik;
using PRIRORA.StatusStrip.Controls;
using PRIRORA.StatusStrip.Data;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.VirtualKeyboard;
using System;
using System.ComponentModel;
using System.Windows;

namespace BroadcastAutomationMenu
{
    /// <summary>
    /// Interaction logic for the automation menu app
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created together with the App instance, so each Application object has exactly one
        /// AutomationMenuApplication, and that object holds all init state.
        /// </summary>
        private readonly AutomationMenuApplication _automationMenuApp = new AutomationMenuApplication();

        private AutomationMenuApplication AutomationMenuApp => _automationMenuApp;

        private void App_OnStartup(object sender, StartupEventArgs args)
        {
            // Passes this Application, the event's sender and the startup arguments on to
            // AppStartup.
            AutomationMenuApp.AppStartup(this, sender, args);
        }
    }
    
    internal sealed class AutomationMenuApplication : PriroraWpfApp
    {
        /// <summary>
        /// Both fields stay null until the CreateDataRoot and CreateWindow init elements run, so
        /// any step that reads them earlier throws a NullReferenceException.
        /// </summary>
        private AutomationMenuDataRoot _dataRoot;
        private AutomationMenuWindow _menuWindow;

        private AutomationMenuDataRoot DataRoot
        {
            get
            {
                return _dataRoot;
            }
            set
            {
                _dataRoot = value;
            }
        }

        private AutomationMenuWindow MenuWindow
        {
            get
            {
                return _menuWindow;
            }
            set
            {
                _menuWindow = value;
            }
        }

        /// <summary>
        /// The base parameters are set up first and this app's values are then added under string
        /// keys, so the compiler cannot catch a mistyped key.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();
            
            InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddWpfInitSections.HasTelnetAccessControl", true);

            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "AutomationMenu");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2443);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);

            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", PRIRORA.NetworkUtils.Platform.DetectionScope.All);
            
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", PRIRORA.NetworkDatabaseLib.NetworkComponentType.Automation);

            // Uses the same derived name that is passed to the window constructor and to StopApp,
            // so registration and stopping refer to the same app.
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", SystemStartSequencerAppName());
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);

            // The three memory thresholds descend from maximum to high to normal.
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 751619276L);
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 563714457L);
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 375809638L);
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 52428800L);
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 209715200L);
            
            // The flags are OR-ed into one RalneRenInitFlags value, so each named option is
            // switched on independently.
            InitParameters.AddParameter<PRIRORA.RalneRen.Platform.RalneRenInitFlags>("InitRalneRen.RalneRenInitFlags",  
                PRIRORA.RalneRen.Platform.RalneRenInitFlags.SrcIncHeaders 
                | PRIRORA.RalneRen.Platform.RalneRenInitFlags.CrashReportAdd 
                | PRIRORA.RalneRen.Platform.RalneRenInitFlags.AssertStackTrace 
                | PRIRORA.RalneRen.Platform.RalneRenInitFlags.OutputWindow
                | PRIRORA.RalneRen.Platform.RalneRenInitFlags.OutputConsole);
        }

        /// <summary>
        /// Each helper gets a section object from the base class and adds its elements to it.
        /// Within a helper, the AddLast calls append in the order they are written.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            base.ConfigureInitOrder();

            AddApplicationSpecificSectionsToInitOrderBeforeWindow(GetWpfAppBeginInitSection());
            AddBitmapCachesToInitOrder(GetWpfAppDispatcherBeginInitSection());
            AddApplicationSpecificSectionsToInitOrderAfterWindow(GetWpfAppNonDispatcherBeginInitSection());
            AddApplicationSpecificInitSectionsToEndProgressBar(GetWpfAppNonDispatcherMiddleInitSection());
            AddApplicationSpecificInitSectionsToEndAfterShowingWindow(GetWpfAppNonDispatcherEndInitSection());
            AddApplicationSpecificSectionsToWindowInitOrder(GetWpfAppDispatcherMainInitSection());
        }

        /// <summary>
        /// Sets process-wide singletons: the connection manager's endpoint and surface-id masters,
        /// and the static surface id provider used by AssignerControlViewModel.
        /// </summary>
        protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            PRIRORA.NetworkConnectionManagerLib.NetworkConnectionManager.Instance.SetEndpointMaster(PRIRORA.NetworkDatabaseLib.NetworkComponentType.RemoteAutomation, PRIRORA.NetworkDatabaseLib.NetworkComponentType.Status);
            PRIRORA.NetworkConnectionManagerLib.NetworkConnectionManager.Instance.SetSurfaceIdMaster(PRIRORA.NetworkDatabaseLib.NetworkComponentType.Status);

            PRIRORA.UIFramework.Assigner.AssignerControlViewModel.SetSurfaceIdProvider(PRIRORA.UtilsLib.Singleton<PRIRORA.FrontPanel.Shared.SurfaceIdProvider>.Instance);
        }

        /// <summary>
        /// The base class gets this app's assigner here, so all connection setup lives in the
        /// AutomationMenuAssigner constructor.
        /// </summary>
        protected override PRIRORA.AssignerLib.Assigner CreateAssigner(InitParameters parameters)
        {
            return new AutomationMenuAssigner();
        }
        
        private void AddApplicationSpecificSectionsToInitOrderBeforeWindow(InitSection section)
        {
            section.AddLast(CreateInitElement("ScreenConfiguration", initParameters => new PRIRORA.ScreenConfigurationLib.ScreenConfiguration()));
        }

        private void AddBitmapCachesToInitOrder(InitSection section)
        {
            section.AddLast(CreateInitElement("Automation Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Automation, 1)));
            section.AddLast(CreateInitElement("Modal dialog Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0)));
            section.AddLast(CreateInitElement("Interop Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interop, 0)));
            section.AddLast(CreateInitElement("I/O Setup/Redundancy Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.IoSetup, 0)));
        }

        /// <summary>
        /// Order matters: Build Data Root must come before Load Data Root and Make Initial
        /// Assignments, because both read DataRoot. The progress reporters with 20 and 40 bracket
        /// this group.
        /// </summary>
        private void AddApplicationSpecificSectionsToInitOrderAfterWindow(InitSection section)
        {
            section.AddLast(CreateInitProgressReporter(20));
            section.AddLast(CreateInitElement("Status Bar", initParameters => PRIRORA.UtilsLib.Singleton<StatusBar>.Instance.Initialise("AutomationMenu Status Bar", PRIRORA.NetworkTypes.AssignerRegularity.Active, 0)));
            section.AddLast(CreateInitElement("MouseTouchSettings Controls", initParameters => PRIRORA.UtilsLib.Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls()));
            section.AddLast(CreateInitElement("Modal Dialog Client", CreateModalDialogClient));
            section.AddLast(CreateInitElement("Build Data Root", CreateDataRoot));
            section.AddLast(CreateInitElement("Load Data Root", LoadDataRoot));
            section.AddLast(CreateInitElement("Function and Control Groups", initParameters => AutomationMenuGroups.UncheckDockingPane()));
            section.AddLast(CreateInitElement("Make Initial Assignments", MakeInitialAssignments));
            section.AddLast(CreateInitProgressReporter(40));
        }

        /// <summary>
        /// SetDataContext needs DataRoot and App.MainWindow to both exist by the time its queued
        /// call runs.
        /// </summary>
        private void AddApplicationSpecificInitSectionsToEndProgressBar(InitSection section)
        {
            section.AddLast(CreateInitProgressReporter(80));
            section.AddLast(CreateInitElement("Set DataContext", SetDataContext));
        }

        private void AddApplicationSpecificInitSectionsToEndAfterShowingWindow(InitSection section)
        {
            // Inserted relative to the existing element named ShowAppWindow rather than appended,
            // so its position depends on that element.
            section.AddAfter("ShowAppWindow", CreateInitElement("Register with application view controller",
                RegisterViewWithApplicationViewController));
        }

        private void AddApplicationSpecificSectionsToWindowInitOrder(InitSection section)
        {
            // CreateWindow comes first in this section, ahead of the keyboard and status message
            // window initialisation.
            section.AddLast(CreateInitElement("Create Automation Menu Window", CreateWindow));
            section.AddLast(CreateInitElement("Keyboard Window Init", initParameters => KeyboardWindow.Init()));
            section.AddLast(CreateInitElement("Status Messages Window Init", initParameters => StatusMessageHistoryWindow.Init()));
        }

        /// <summary>
        /// Sets App.MainWindow, which SetMainDataContext and the Closing handler read later. If
        /// construction fails, the exception is written to the console and rethrown with throw;,
        /// which keeps the original stack trace and still fails the init step.
        /// </summary>
        private void CreateWindow()
        {
            try
            {
                MenuWindow = new AutomationMenuWindow(SystemStartSequencerAppName());
                MenuWindow.Closing += MenuWindowClosingEventHandler;
                App.MainWindow = MenuWindow;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);

                throw;
            }
        }

        /// <summary>
        /// Handles the modal dialog display's DialogOpening event. Before a dialog appears, any
        /// open on-screen keyboard is cancelled and a visible status message history window is
        /// hidden; windows that are already hidden are left alone.
        /// </summary>
        private static void KeyboardWindowDialogOpening(object sender, EventArgs e)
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
        /// Three cases decide the close. On a console the close is always cancelled. When started
        /// by the start sequencer, the window geometry is saved, StopApp is requested unless
        /// shutdown was already requested through the sequencer, and the close is cancelled anyway.
        /// Otherwise the close proceeds and the alive timer is stopped. Example: a run that is
        /// neither on a console nor started by the sequencer leaves e.Cancel false, so
        /// StopAliveTimer runs.
        /// </summary>
        private void MenuWindowClosingEventHandler(object sender, CancelEventArgs e)
        {
            if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole)
            {
                e.Cancel = true;
            }
            else if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                // Saving is best effort: any exception is written to the console and does not stop
                // the close handling below.
                try
                {
                    // Skips saving when there is no main window or it is not yet loaded.
                    if (App.MainWindow != null && App.MainWindow.IsLoaded)
                    {
                        PRIRORA.GUIUtils.SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes(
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
                    Console.WriteLine("Failed to save window attributes on closing: " + exception);
                }

                if (!ShutdownViaSssRequested)
                {
                    SystemStartSequencerClient.Instance.StopApp(SystemStartSequencerAppName());
                }

                e.Cancel = true;
            }

            // Also honours a Cancel set by any earlier subscriber, so the timer is stopped only
            // when the close really goes ahead.
            if (!e.Cancel)
            {
                MenuWindow.StopAliveTimer();
            }
        }

        /// <summary>
        /// Derived from NetworkComponentType.Automation on every call. It is used for init
        /// registration, for the window and for StopApp, so all three agree.
        /// </summary>
        private static string SystemStartSequencerAppName()
        {
            return PRIRORA.NetworkDatabaseLib.NetworkComponentTypeHelper.GetSystemStartSequencerId(PRIRORA.NetworkDatabaseLib.NetworkComponentType.Automation);
        }

        /// <summary>
        /// Creates a dialog display bound to the Application and registers it as the network dialog
        /// client for ComponentType.AutomationMenu. It then subscribes KeyboardWindowDialogOpening
        /// so the keyboard and status history are cleared before each dialog opens.
        /// </summary>
        private void CreateModalDialogClient(InitParameters parameters)
        {
            GUIFramework.ModalDialog.MainScreenAppModalDialogDisplay modalDialogDisplay = 
                new GUIFramework.ModalDialog.MainScreenAppModalDialogDisplay(App);

            PRIRORA.ModalDialogLib.Network.DialogClient.CreateClient(PRIRORA.NetworkTypes.ComponentType.AutomationMenu, modalDialogDisplay);

            modalDialogDisplay.DialogOpening += KeyboardWindowDialogOpening;
        }

        private void CreateDataRoot(InitParameters parameters)
        {
            DataRoot = new AutomationMenuDataRoot();
        }

        private void LoadDataRoot(InitParameters parameters)
        {
            DataRoot.Load();
        }

        private void MakeInitialAssignments(InitParameters parameters)
        {
            // Does nothing in design mode. Otherwise PerformTreeAction calls
            // MakeInitialAssignments on the view models in the data root tree that implement
            // IMakesInitialAssignments; AutomationMenuDataRoot itself implements that interface.
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }

            DataRoot.PerformTreeAction<PRIRORA.UIFramework.Assigner.IMakesInitialAssignments>(viewModel => viewModel.MakeInitialAssignments());
        }

        private void SetDataContext(InitParameters parameters)
        {
            // BeginInvoke queues SetMainDataContext on the application's dispatcher and returns at
            // once. DataContext is therefore set later, on the thread that owns the window, as WPF
            // requires.
            App.Dispatcher.BeginInvoke(new Action(SetMainDataContext));
        }

        private void SetMainDataContext()
        {
            App.MainWindow.DataContext = DataRoot;
        }

        private void RegisterViewWithApplicationViewController(InitParameters parameters)
        {
            // Needs MenuWindow, which CreateWindow creates.
            MenuWindow.RegisterWithApplicationViewController();
        }
        
        /// <summary>
        /// Adapter with the InitParameters signature that CreateInitElement expects; the parameters
        /// are ignored.
        /// </summary>
        private void CreateWindow(InitParameters parameters)
        {
            CreateWindow();
        }
    }
}
