/*
 * Hosts the setup menu as a WPF application on top of PriroraWpfApp. SetupMenuApp supplies startup
 * parameters, inserts its own named steps into the base class's staged initialisation, creates the
 * assigner, and decides what happens when the main window closes. Within a section, steps appended
 * with AddLast run in the order added, so the data root is built, loaded and asked for initial
 * assignments in sequence. DataRoot and MenuWindow are set by earlier steps and read by later
 * steps and by OnClosing, so moving a step ahead of the one that assigns them leaves them null.
 */
using System;
using System.ComponentModel;
using System.Windows;
using GUIFramework.ModalDialog;
using PRIRORA.AssignerLib;
using PRIRORA.BroadcastSetupMenu.AssignerConfig;
using PRIRORA.BroadcastSetupMenu.Data;
using PRIRORA.ConsoleIO;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.GUICommon;
using PRIRORA.GUIUtils;
using PRIRORA.GUIUtils.Images;
using PRIRORA.IONet.Remote.Clients;
using PRIRORA.ModalDialogLib.Network;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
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
using SystemStartSequencerClient = PRIRORA.SystemStartSequencerClientLib.SystemStartSequencerClient;

namespace PRIRORA.BroadcastSetupMenu   // not folder name compliant for legacy assembly reasons
{
    // ReSharper disable once ExplicitCallerInfoArgument
    internal sealed class SetupMenuApp : PriroraWpfApp
    {
        public SetupMenuApp()
        {
           
        }

        /// <summary>
        /// Null until the "Build Data Root" step runs; "Load Data Root", "Make Initial Assignments"
        /// and "Set DataContext" all read it afterwards.
        /// </summary>
        private Data.Root DataRoot { get; set; }
        /// <summary>
        /// Assigned by BuildWindow in the dispatcher main section; read by the "Register with
        /// application view controller" step and by OnClosing.
        /// </summary>
        private MainWindow MenuWindow { get; set; }

        protected override void ConfigureInitParameters()
        {
            // Called first so the base defaults are in place before the app-specific values are
            // added.
            base.ConfigureInitParameters();
            InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddWpfInitSections.HasTelnetAccessControl", true);
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "SetupMenu");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2447);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.All);
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType", NetworkComponentType.SetupMenu);
            // The same id is passed to MainWindow and to StopApp, so all three stay in agreement
            // through GetSystemStartSequencerId.
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName", GetSystemStartSequencerId());
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse", 0xC0000000L);//* 3Gig
            InitParameters.AddParameter("GarbageTest.HighMemoryUse", 0x90000000L); // * 2.25Gig
            // The three thresholds ascend as normal, then high, then maximum; keep that order if
            // any of them changes.
            InitParameters.AddParameter("GarbageTest.NormalMemoryUse", 0x60000000L); // * 1.5Gig
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta", 0x03200000L); // * trace when growing by 50Meg
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta", 0x0C800000L);  // trace when growing by 200Meg
            // Flags are combined with bitwise OR, so all four apply together, WaitForDebugger
            // included.
            InitParameters.AddParameter("InitRalneRen.RalneRenInitFlags", RalneRenInitFlags.Console | RalneRenInitFlags.TaskSystem | RalneRenInitFlags.Telnet | RalneRenInitFlags.WaitForDebugger);
        }

        /// <summary>
        /// Configures the order that the initialisation steps are performed.
        /// </summary>
        protected override void ConfigureInitOrder()
        {
            //Add entries to the control and call flow of the asynchronous application
            //Entries can be added immediately before and after certain hardcoded points in the flow.
            //Done this way we ensure the flow will be correct thanks to our code, but can be changed, if necessary, to add new process initialisation and shutdown steps.

            //Note that initialisation and shutdown order must be symmetrical. I.e.
            //App.Begin,       // Init section
            //App.Dispatcher.Begin,     // Dispatcher Init
            //App.NonDispatcherBegin,   // Thread Init
            //App.NonDispatcherMiddle,  // Thread Init
            //App.NonDispatcherEnd,     // Thread Init
            //App.Dispatcher.Main,      // Dispatcher Init
            //App.Main          // Application Run

            // Thread initializations do not have to be symmetrical with each other, but must be ordered before and after the application run (App.Main).

            //Call base class to insert default entries in sensible places
            base.ConfigureInitOrder();

            //Enter the RegisterKnownTypes initialisation step (no UI)
            GetWpfAppBeginInitSection().AddBefore("InitialiseAssigner", CreateInitElement("RegisterKnownTypes", RegisterKnownTypes));
            //WpfApp.Begin
            AddEntriesToWpfAppInitBeginSection(GetWpfAppBeginInitSection());
            //WpfApp.Dispatcher.Begin
            AddEntriesToDispatcherInitBeginSection(GetWpfAppDispatcherBeginInitSection());
            //App.NonDispatcherBegin
            AddEntriesToNonDispatcherInitBeginSection(GetWpfAppNonDispatcherBeginInitSection());
            //App.NonDispatcherMiddle
            AddEntriesToNonDispatcherInitMidSection(GetWpfAppNonDispatcherMiddleInitSection());
            //App.NonDispatcherEnd
            AddEntriesToNonDispatcherEndInitSection(GetWpfAppNonDispatcherEndInitSection());
            //WpfApp.Dispatcher.Main
            AddEntriesToDispatcherInitMainSection(GetWpfAppDispatcherMainInitSection());
        }

        /// <summary>
        /// The init parameters are ignored; each call builds a new BroadcastSetupMenuAssigner.
        /// </summary>
        protected override PRIRORA.AssignerLib.Assigner CreateAssigner(InitParameters parameters)
        {
            return new BroadcastSetupMenuAssigner();
        }

        // ReSharper disable ExplicitCallerInfoArgument

        private void AddEntriesToWpfAppInitBeginSection(InitSection initSection)
        {
            // Appended at the end of the WpfApp Begin section, after the base entries and after
            // RegisterKnownTypes, which goes before "InitialiseAssigner".
            initSection.AddLast(CreateInitElement("ScreenConfiguration", _ => new ScreenConfigurationLib.ScreenConfiguration()));
        }

        private void AddEntriesToDispatcherInitBeginSection(InitSection initSection)
        {
            // Each image category is loaded by its own named step, so a failure is attributed to
            // that category.
            initSection.AddLast(CreateInitElement("Modal dialog Bitmap cache", initParams => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0)));
            initSection.AddLast(CreateInitElement("Interop Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interop, 0)));
            initSection.AddLast(CreateInitElement("Manual Routing Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ManualRouting, 0)));
            initSection.AddLast(CreateInitElement("I/O Setup/Redundancy Bitmap cache", initParameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.IoSetupRedundancy, 0)));
            initSection.AddLast(CreateInitElement("Events Bitmap cache", initParams => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Events, 0)));
            // Category names are initialised from the Eyeconix directory in the step before the
            // Eyeconix images are loaded.
            initSection.AddLast(CreateInitElement("Eyeconix and Path name categories", initParameters => CategoryNames.Instance.Init(SystemFilePaths.EyeconixDir)));
            initSection.AddLast(CreateInitElement("Eyeconix Bitmap cache", initParameters => EyeconixImages.Instance.LoadEyeconixImages()));
        }

        private void AddEntriesToNonDispatcherInitBeginSection(InitSection initSection)
        {
            // Progress reporters mark 20 here and 40 at the end of this section, then 80 at the
            // start of the middle section.
            initSection.AddLast(CreateInitProgressReporter(20));
            initSection.AddLast(CreateInitElement("Status Bar", p => Singleton<StatusBar>.Instance.Initialise("SetupMenu Status Bar", AssignerRegularity.Client, 0)));
            initSection.AddLast(CreateInitElement("MouseTouchSettings Controls", initParameters => Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls()));
            // The opening handler is attached after the dialog client is created with the display,
            // so every dialog shown through it first clears the keyboard and status history
            // windows.
            initSection.AddLast(CreateInitElement("Modal Dialog Client", initParams =>
            {
                var mainScreenAppModalDialogDisplay = new MainScreenAppModalDialogDisplay(App);
                DialogClient.CreateClient(ComponentType.Setup, mainScreenAppModalDialogDisplay);
                mainScreenAppModalDialogDisplay.DialogOpening += ModalDialogCtrlOnDialogOpening;
            }));

            // Groups are built before the data root is created and loaded.
            initSection.AddLast(CreateInitElement("Function and Control Groups", initParameters => SetupMenuGroupCreator.BuildGroups()));
            initSection.AddLast(CreateInitElement("Build Data Root", initParameters => DataRoot = new Data.Root()));
            // Relies on DataRoot having been assigned by the step just before.
            initSection.AddLast(CreateInitElement("Load Data Root", initParameters => DataRoot.Load()));

            initSection.AddLast(CreateInitElement("Make Initial Assignments", initParameters =>
            {
                // In design mode the step does nothing, so no initial assignments are made.
                if (UtilsLib.Platform.ProcessUtil.IsInDesignMode)
                {
                    return;
                }

                // The lambda's parameter is typed as IMakesInitialAssignments, which lets the tree
                // walk apply it to nodes of that type.
                DataRoot.PerformTreeAction((IMakesInitialAssignments assignmentsMaker) => assignmentsMaker.MakeInitialAssignments());
            }));

            initSection.AddLast(CreateInitProgressReporter(40));
        }

        private void AddEntriesToNonDispatcherInitMidSection(InitSection initSection)
        {
            initSection.AddLast(CreateInitProgressReporter(80));
            // BeginInvoke only queues the work, so this step completes before DataContext is set;
            // App.MainWindow is read on the dispatcher thread when the queued action runs.
            initSection.AddLast(CreateInitElement("Set DataContext", initParameters => App.Dispatcher.BeginInvoke((Action)(() =>
            {
                App.MainWindow.DataContext = DataRoot;
            }))));
        }

        private void AddEntriesToNonDispatcherEndInitSection(InitSection initSection)
        {
            // Anchored to the base class's "OpenAssignerService" and "ShowAppWindow" steps rather
            // than appended; renaming those base steps would break both inserts.
            initSection.AddAfter("OpenAssignerService", CreateInitElement("SetupMenuApp.CreateIONetServiceClients", CreateIONetServiceClients));
            // Needs MenuWindow, which BuildWindow assigns in the dispatcher main section.
            initSection.AddAfter("ShowAppWindow", CreateInitElement("Register with application view controller", initParms => MenuWindow.RegisterWithApplicationViewController()));
        }

        /// <summary>
        /// Runs as the step inserted before "InitialiseAssigner", so these event argument types are
        /// registered before the assigner starts.
        /// </summary>
        private void RegisterKnownTypes(InitParameters parameters)
        {
            //At this point in the start up process we have loaded up all the types we need to register.
            RemoteDevicesUtil.RegisterAssignerEventArgsForDanteTypes();
            ConsoleIONetworkTypesUtil.RegisterAssignerEventArgsForIONetTypes();
        }

        /// <summary>
        /// The step's only action is to construct ServicesInit; no reference to it is kept.
        /// </summary>
        private void CreateIONetServiceClients(InitParameters parameters)
        {
            // ReSharper disable once UnusedVariable
            ServicesInit servicesInit = new ServicesInit();
        }

        private void AddEntriesToDispatcherInitMainSection(InitSection initSection) 
        {
            // The window is built first, then the keyboard and status message windows that
            // ModalDialogCtrlOnDialogOpening later reads through their Instance properties.
            initSection.AddLast(CreateInitElement("Create Setup Menu Window", initParameters => BuildWindow()));
            initSection.AddLast(CreateInitElement("Keyboard Window Init", initParams => KeyboardWindow.Init(null)));
            initSection.AddLast(CreateInitElement("Status Messages Window Init", initParams => StatusMessageHistoryWindow.Init()));
        }

        // ReSharper restore ExplicitCallerInfoArgument


        protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            // Setup Fixed specific servers
            NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.IoNodeServer, NetworkComponentType.IoSetupConfigurator);
            // Resolution of the graphics assigner server is limited to machines of rank Express.
            NetworkConnectionManager.Instance.SetResolveComponentUsingNetworkGroup(NetworkComponentType.GraphicsAssignerServer, new MachineRank[]{MachineRank.Express});
            NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.IoSetupConfigurator);
            // The view model is given the same singleton SurfaceIdProvider that the rest of the
            // process uses.
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
        }

        private void BuildWindow()
        {
            // Closing is subscribed before the window becomes App.MainWindow, so OnClosing is in
            // place for any close after that.
            try
            {
                MenuWindow = new MainWindow(GetSystemStartSequencerId());
                MenuWindow.Closing += OnClosing;
                App.MainWindow = MenuWindow;
            }
            catch (Exception e)
            {
                // Logs to the console and rethrows, so the init step still fails rather than
                // continuing without a window.
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Hides the on-screen keyboard and the status history window before a modal dialog opens.
        /// </summary>
        private static void ModalDialogCtrlOnDialogOpening(object sender, EventArgs eventArgs)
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
        /// Example: on a console, close is always cancelled. Started by the start sequencer, window
        /// attributes are saved if possible, the sequencer is asked to stop the app unless it
        /// requested the shutdown itself, and the close is cancelled. Only otherwise does the close
        /// go ahead, and then the alive timer is stopped.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (TempestUtils.ProcessUtil.IsOnAConsole)
            {
                e.Cancel = true;
            }
            else if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                try
                {
                    // Attributes are saved only for a loaded window; any exception is logged and
                    // swallowed so the stop request below still happens.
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
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to save window attributes on closing: " + ex);
                }
                // Skipped when shutdown already came from the sequencer, so it is not asked to
                // stop the app a second time.
                if (!ShutdownViaSssRequested)
                {
                    SystemStartSequencerClient.Instance.StopApp(GetSystemStartSequencerId());
                }
                
                e.Cancel = true;
            }

            // Reached with e.Cancel still false only when neither the console nor the sequencer
            // branch ran.
            if (!e.Cancel)
            {
                MenuWindow.StopAliveTimer();
            }
        }

        private static string GetSystemStartSequencerId()
        {
            // Derived from NetworkComponentType.SetupMenu, the same type given to network database
            // discovery.
            return NetworkComponentTypeHelper.GetSystemStartSequencerId(NetworkComponentType.SetupMenu);
        }
    }
}
