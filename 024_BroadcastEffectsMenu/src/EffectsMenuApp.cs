/*
 * Configures and orders the startup of the effects menu on top of PriroraWpfApp. Parameters are
 * registered first, then each private section builder adds named init elements to one init section
 * from the base class. In the non-dispatcher begin section the data root is built, then loaded,
 * then asked for initial assignments, and each step reads the DataRoot set before it. The
 * dispatcher main section creates MainWindow and stores it in both MenuWindow and App.MainWindow.
 * The queued DataContext assignment, the view controller registration and the closing handler all
 * read that window.
 */
#region

using System;
using System.ComponentModel;

using PRIRORA.FrontPanel.Shared;

using PRIRORA.AssignerLib;

using PRIRORA.GUICommon;

using GUIFramework.ModalDialog;

using PRIRORA.GUIUtils;

using PRIRORA.GUIUtils.Images;

using PRIRORA.GraphicsAssignerLib;

using PRIRORA.IONet.Remote.Clients;

using PRIRORA.ModalDialogLib.Network;

using PRIRORA.NetworkConnectionManagerLib;

using PRIRORA.NetworkDatabaseLib;

using PRIRORA.NetworkTypes;

using PRIRORA.ScreenConfigurationLib;

using PRIRORA.RalneRen.AppInit;

using PRIRORA.RalneRen.Platform;

using PRIRORA.TalbeVik;

using PRIRORA.StatusBarLib;

using PRIRORA.StatusStrip.Controls;

using PRIRORA.SystemStartSequencerClientLib;

using PRIRORA.MeterDataReceiverLib;

using PRIRORA.NetworkUtils.Platform;

using PRIRORA.TempestUtils;

using PRIRORA.UIFramework.Assigner;

using PRIRORA.UtilsLib;

using PRIRORA.VirtualKeyboard;
#endregion


namespace BroadcastEffectsMenu
{
    // Initializes this application 
    internal sealed class EffectsMenuApp : PriroraWpfApp
    {
        /// <summary>
        /// Stays null until the Build Data Root element runs, so the load, initial assignment and
        /// DataContext steps must come after it.
        /// </summary>
        private EffectsMenuDataRoot _dataRoot;
        /// <summary>
        /// Assigned by the Create Effects Menu Window element; CheckImage and ResolveForm
        /// dereference it and need that element to have run.
        /// </summary>
        private MainWindow _menuWindow;

        private EffectsMenuDataRoot DataRoot
        {
            get { return _dataRoot; }
            set { _dataRoot = value; }
        }

        private MainWindow MenuWindow
        {
            get { return _menuWindow; }
            set { _menuWindow = value; }
        }

        /// <summary>
        /// The base parameters are configured first and these entries are added to the same set;
        /// keys are plain dotted strings, so a misspelled key is not caught at compile time.
        /// </summary>
        protected override void ConfigureInitParameters()
        {
            base.ConfigureInitParameters();

            //
            // Specify settings for various things when initializing.
            //

            // Pre init settings
            InitParameters.AddParameter("AddWpfInitSections.IsAssignerServer", true);
            InitParameters.AddParameter("AddWpfInitSections.HasTelnetAccessControl", true);

            // Set the settings for the telnet prompt and port
            InitParameters.AddParameter("InitTelnetAndSeverity.Prompt", "EffectsMenu");
            InitParameters.AddParameter("InitTelnetAndSeverity.TelnetPort", 2444);
            InitParameters.AddParameter("InitTelnetAndSeverity.ReadFromConsole", false);

            // Set the Network detection scope
            InitParameters.AddParameter("DetectNetworkAdapters.DetectionScope", DetectionScope.LocalOnly);

            // Start the network database scanner
            InitParameters.AddParameter("StartNetworkDatabaseDiscovery.NetworkComponentType",
                                        NetworkComponentType.EffectsMenu);

            // Register with the System Start Sequencer.
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.AppName",
                                        PublishPackage());
            // Uses the same name that PublishPackage gives to MainWindow and StopApp, so the
            // sequencer sees one consistent name for this process.
            InitParameters.AddParameter("RegisterWithSystemStartSequencer.HasGui", true);

            // Override the garbage collection memory test parameters
            InitParameters.AddParameter("GarbageTest.MaximumMemoryUse",
                                        1181116006L); // 1.1 Gigabytes

            // The high and normal thresholds are fractions of the maximum: 1181116006 × 0.75 ≈
            // 885837004 and 1181116006 × 0.5 ≈ 590558003.
            InitParameters.AddParameter("GarbageTest.HighMemoryUse",
                                        885837004L); // 0.825 Gigabytes

            InitParameters.AddParameter("GarbageTest.NormalMemoryUse",
                                        590558003L); // 0.55 Gigabytes

            // 1024 × 1024 × 50 = 52428800 bytes; the 1024L literal makes the product a long,
            // matching the other memory values.
            InitParameters.AddParameter("GarbageTest.PhysicalMemoryTraceDelta",
                                        1024L * 1024 * 50); // 50 Megabytes
            // 1024 × 1024 × 200 = 209715200 bytes.
            InitParameters.AddParameter("GarbageTest.GcMemoryTraceDelta",
                                        1024L * 1024 * 200); // 200 Megabytes

            // The three flags are combined with bitwise OR and passed as one value.
            InitParameters.AddParameter("InitRalneRen.RalneRenInitFlags",
                RalneRenInitFlags.Wpf | RalneRenInitFlags.Windows | RalneRenInitFlags.Logging);
        }


        protected override void ConfigureInitOrder()
        {
            // The base order is configured first; each helper below then gets one base section,
            // and order inside a section follows the order of the AddLast calls.
            base.ConfigureInitOrder();

            ChangeAssistant(GetWpfAppBeginInitSection());
            CheckMethod(GetWpfAppDispatcherBeginInitSection());
            EnableDatabase(GetWpfAppNonDispatcherBeginInitSection());
            ConnectSolution(GetWpfAppNonDispatcherMiddleInitSection());
            // CheckTemplate inserts with AddAfter rather than appending, so it relies on the base
            // end section holding elements named OpenAssignerService and ShowAppWindow.
            CheckTemplate(GetWpfAppNonDispatcherEndInitSection());
            ResolveStream(GetWpfAppDispatcherMainInitSection());
        }

        /// <summary>
        /// The base class calls this to build the assigner, so every assigner connection starts
        /// from EffectsMenuAssigner.
        /// </summary>
        protected override PRIRORA.AssignerLib.Assigner CreateAssigner(InitParameters parameters)
        {
            return new EffectsMenuAssigner();
        }


        private void ReplaceOutline(InitParameters parameters)
        {
            // Constructing ServicesInit is the whole step; the instance is not stored.
            new ServicesInit();
        }

        /// <summary>
        /// The ScreenConfiguration built here is not kept, so this element works only through what
        /// its constructor does with the null argument.
        /// </summary>
        private void ChangeAssistant(InitSection initSection)
        {
            // Load the screen size.
            initSection.AddLast(CreateInitElement("ScreenConfiguration",
                     new InitElementImpl(
                         parameters => { new ScreenConfiguration(null); }
                         )));
        }

        // Initializes all images
        private void CheckMethod(InitSection initSection)
        {
            // Every cache element calls AddImagesFromSubDirs with its own image category; only the
            // FX cache passes 3 as the second argument, the others pass 0.
            initSection.AddLast(CreateInitElement("FX Bitmap cache",
                    new InitElementImpl(
                        parameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Fx, 3))));

            // Initialize Modal Dialog bitmap cache. (Synchronous)
            initSection.AddLast(CreateInitElement("Modal dialog Bitmap cache",
                    new InitElementImpl(
                        parameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ModalDialog, 0))));

            // Init Interop bitmap cache. (Synchronous)
            initSection.AddLast(CreateInitElement("Interop Bitmap cache",
                new InitElementImpl(parameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.Interop, 0))));

            // Initialize Manual Routing bitmap cache. (Asynchronous)
            initSection.AddLast(CreateInitElement("Manual Routing Bitmap cache",
                new InitElementImpl(
                    parameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.ManualRouting, 0))));

            initSection.AddLast(CreateInitElement("I/O Setup/Redundancy Bitmap cache",
                new InitElementImpl(
                    parameters => BitmapImageCache.AddImagesFromSubDirs(BitmapImageCache.ImageCategory.IoSetup, 0))));
        }

        /// <summary>
        /// Adds the bulk of the model setup between progress reports 20 and 40; the last three data
        /// root elements must stay in their order.
        /// </summary>
        private void EnableDatabase(InitSection initSection)
        {
            // Init progress report in UI window.
            initSection.AddLast(CreateInitProgressReporter(20));

            // Init status bar info. (Synchronous)
            initSection.AddLast(CreateInitElement("Status Bar",
                                   new InitElementImpl(parameters => Singleton<StatusBar>.Instance.Initialise("EffectsMenu Status Bar",
                                   AssignerRegularity.BroadcastMasterScreen,
                                    0))));

            // Asks the MouseTouchSettingsStorage singleton to create its assigner controls, placed
            // after the status bar element in this section.
            initSection.AddLast(CreateInitElement("MouseTouchSettings Controls",
                                   new InitElementImpl(parameters => Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerControls())
                                       ));

            // (Synchronous)
            initSection.AddLast(CreateInitElement("Modal Dialog Client", new InitElementImpl(UnregisterSolution)));

            // Starts the MeterDataReceiver singleton on the Main meter channel.
            initSection.AddLast(CreateInitElement("Meter Data Receiver",
                                   new InitElementImpl(parameters => Singleton<MeterDataReceiver>.Instance.Init(
                                                           MeterDataChannel.Main))));

            // The RackElementLabelFunctions object is not kept; the step depends only on its
            // constructor.
            initSection.AddLast(CreateInitElement("Rack Element Label Functions",
                                   new InitElementImpl(parameters => new RackElementLabelFunctions())));

            // Registers the FX slot selection function under the name FXSlots.SelectedRegular,
            // using the BroadcastMasterScreen regularity that the status bar also uses.
            initSection.AddLast(CreateInitElement("FX Slots Selected Regularity Regular Function",
                                   new InitElementImpl(
                                       parameters =>
                                       new SelectedRegularityRegularFunction("FXSlots.SelectedRegular",
                                                                                   AssignerRegularity.BroadcastMasterScreen, 0, 0)))
                                       );

            // Function and Control Group Manager needed by models. (Synchronous)
            initSection.AddLast(CreateInitElement("Function and Control Groups",
                                   new InitElementImpl(parameters => EffectsMenuGroups.UncheckDockingPane())));

            // Build, Load and Make Initial Assignments must run in this order: QuoteReference and
            // SplitRegistry dereference DataRoot, which is null until FormatStub assigns it.
            initSection.AddLast(CreateInitElement("Build Data Root", new InitElementImpl(FormatStub)));

            initSection.AddLast(CreateInitElement("Load Data Root", new InitElementImpl(QuoteReference)));

            initSection.AddLast(CreateInitElement("Make Initial Assignments", new InitElementImpl(SplitRegistry)));

            initSection.AddLast(CreateInitProgressReporter(40));
        }

        private void ConnectSolution(InitSection initSection)
        {
            initSection.AddLast(CreateInitProgressReporter(80));
            // OrderOptions only queues the assignment with BeginInvoke, because a WPF window may
            // be touched only on its dispatcher's thread.
            initSection.AddLast(CreateInitElement("Set DataContext", new InitElementImpl(OrderOptions)));
        }

        private void CheckTemplate(InitSection initSection)
        {
            // AddAfter places service client creation directly after the base element named
            // OpenAssignerService.
            initSection.AddAfter("OpenAssignerService", CreateInitElement("SetupMenuApp.CreateIONetServiceClients",
                                                                          new InitElementImpl(ReplaceOutline)));

            // Allow the app window and user controls to be created (all controls must be created before this).
            initSection.AddAfter("ShowAppWindow", CreateInitElement("Register with application view controller",
                                                                    new InitElementImpl(CheckImage)));
        }

        private void ResolveStream(InitSection initSection)
        {
            // This element creates the window that CheckImage, ResolveForm and the queued
            // DataContext assignment later read through MenuWindow and App.MainWindow.
            initSection.AddLast(CreateInitElement("Create Effects Menu Window", new InitElementImpl(SearchClient)));

            initSection.AddLast(CreateInitElement("Keyboard Window Init",
                                           new InitElementImpl(
                                               parameters => KeyboardWindow.Init(null))));

            // DisconnectNetwork reads the Instance of both the keyboard window and this window
            // when a dialog opens.
            initSection.AddLast(CreateInitElement("Status Messages Window Init",
                                           new InitElementImpl(parameters => StatusMessageHistoryWindow.Init())));
        }

        protected override void ConfigureNetworkGroupSettings(InitParameters parameters)
        {
            // Sets endpoint master to local device if Broadcast System GUI or DCS Edit are running.
            NetworkConnectionManager.Instance.SetEndpointMaster(NetworkComponentType.BroadcastSystemGui,
                                                                NetworkComponentType.DcsEdit);
            // DcsEdit is made master for both endpoints and surface ids, while BroadcastSystemGui
            // is named only for endpoints.
            NetworkConnectionManager.Instance.SetSurfaceIdMaster(NetworkComponentType.DcsEdit);
            // A static setter, so the SurfaceIdProvider singleton applies to assigner control view
            // models globally rather than per instance.
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<SurfaceIdProvider>.Instance);
        }


        private void HideFunction()
        {
            try
            {
                
                    // The window is named by PublishPackage, the same string used for sequencer
                    // registration.
                    MenuWindow = new MainWindow(PublishPackage());
                    // Hooking Closing lets ResolveForm cancel closes on a console or when the
                    // sequencer manages the app.
                    MenuWindow.Closing += ResolveForm;
                    // DisconnectPath and ResolveForm read the window through App.MainWindow, so
                    // this assignment must happen before they run.
                    App.MainWindow = MenuWindow;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The exception is written to the console and then rethrown, so the window init
                // element still fails.
                throw;
            }
        }


        // Make sure that modal windows do not interfere with top level window
        private static void DisconnectNetwork(object sender, EventArgs e)
        {
            // Close the virtual keyboard if its open.
            if (KeyboardWindow.Instance.IsVisible)
            {
                KeyboardWindow.CancelAnyOpenKeyboard();
            }

            // Hide status message window.
            if (StatusMessageHistoryWindow.Instance.IsVisible)
            {
                StatusMessageHistoryWindow.Instance.Hide();
            }
        }

        // Stop the System Start Sequencer client on exiting the app.
        private void ResolveForm(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // On a console every close is cancelled and nothing else runs, not even the alive
            // timer stop.
            if (PRIRORA.TempestUtils.ProcessUtil.IsOnAConsole)
            {
                e.Cancel = true;
                return;
            }

            // When launched by the sequencer, the close is always cancelled after the window
            // attributes are saved and, unless the sequencer asked for this shutdown, after a
            // StopApp request.
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                try
                {
                    // Attempt to save window attributes if possible.
                    // Save attributes only if the main window is loaded.
                    if (App.MainWindow != null && App.MainWindow.IsLoaded)
                    {
                        // Errors here are only logged, so the stop request and the cancel below
                        // still happen.
                        SavedWindowAttributeData.TheSavedWindowAttributeData.SaveWindowAttributes
                            (App.MainWindow.Top, App.MainWindow.Left,
                             App.MainWindow.Width, App.MainWindow.Height,
                             App.MainWindow.WindowState, App.MainWindow.WindowStyle);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to save window attributes on closing: " + ex);
                }

                // If we're not inside the System Start Sequencer Client's ShutdownApp, then we're shutting down
                // ourselves and need to tell the SSS client to stop this app and clean up its own internal state.
                if (!ShutdownViaSssRequested)
                {
                    SystemStartSequencerClient.Instance.StopApp(PublishPackage());
                }
                // Because of this cancel, the alive timer stop below runs only when the process is
                // neither on a console nor started by the sequencer.
                e.Cancel = true;
            }
            // e.Cancel == false indicates user-driven shutdown or programmatic shutdown.
            if (!e.Cancel)
                MenuWindow.StopAliveTimer();
        }

        // The Application Name of the effects menu.
        // This name is used from system start sequencer to launch and stop the effects menu application.
        private static string PublishPackage()
        {
            // This string is used for sequencer registration, StopApp and the MainWindow base, so
            // changing it changes all three together.
            return "TempestBroadcast.BroadcastEffectsMenu";
        }

        private void UnregisterSolution(InitParameters parameters)
        {
            // Dialogs are shown through App, and DialogOpening is hooked so the keyboard and the
            // status message window are put away when a dialog opens.
            var modalDialogDisplay = new MainScreenAppModalDialogDisplay(App);
            DialogClient.CreateClient(ComponentType.EffectsMenu, modalDialogDisplay);
            modalDialogDisplay.DialogOpening += DisconnectNetwork;
        }

        private void FormatStub(InitParameters parameters)
        {
            DataRoot = new EffectsMenuDataRoot();
        }

        private void QuoteReference(InitParameters parameters)
        {
            DataRoot.Load();
        }

        private void SplitRegistry(InitParameters parameters)
        {
            // Don't create lookup and toggle assignments in design mode.
            if (PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                return;
            }
            // Calls MakeInitialAssignments through DataRoot.PerformTreeAction on items of type
            // IMakesInitialAssignments; DataRoot must already be built and loaded.
            DataRoot.PerformTreeAction<IMakesInitialAssignments>(makesInitialAssignments => makesInitialAssignments.MakeInitialAssignments());
        }

        private void OrderOptions(InitParameters parameters)
        {
            // BeginInvoke returns at once; DisconnectPath runs later on the UI thread and needs
            // App.MainWindow set by then, otherwise it throws NullReferenceException.
            App.Dispatcher.BeginInvoke(new Action(DisconnectPath));
        }

        private void DisconnectPath()
        {
            // The whole data root becomes the binding source for the window's XAML bindings.
            App.MainWindow.DataContext = DataRoot;
        }

        private void CheckImage(InitParameters parameters)
        {
            // MenuWindow must exist here; CheckTemplate places this element after ShowAppWindow.
            MenuWindow.RegisterWithApplicationViewController();
        }

        private void SearchClient(InitParameters parameters)
        {
            HideFunction();
        }
    }
}
