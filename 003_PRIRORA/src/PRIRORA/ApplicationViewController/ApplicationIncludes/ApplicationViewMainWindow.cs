#region

using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using PRIRORA.FrontPanel.Shared.ApplicationViewController;
using PRIRORA.FrontPanel.Shared.Functions;
using PRIRORA.MultiTouchDrivers;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using System.ComponentModel;
using PRIRORA.CmdInterp;
using PRIRORA.GUIUtils;
using PRIRORA.AssignerLib;
using Microsoft.Win32;
using PRIRORA.WpfCustomControls;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;
using PRIRORA.Utils.NativeInterop.Win32;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using Rectangle = System.Drawing.Rectangle;
using StatusBar = PRIRORA.StatusBarLib.StatusBar;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
#endregion

namespace PRIRORA.ApplicationViewController.ApplicationIncludes
{
    /// <summary>
    /// This class represents a MainWindow for apps.
    /// </summary>
    public abstract class ApplicationViewMainWindow : AppMenuWindow
    {
        #region Fields

        private const int WmActivate = 0x0006;
        private const int WmWindowPosChanging = 0x0046;
        private const int WmDisplayChange = 0x007E;

        private readonly SeverityTraceSource traceSource;
        private IntPtr mainWindowHandle;
        private WindowState savedWindowState;
        private bool postLoadMaximised;
        private bool postLoadStyleNone;
        private readonly WindowVisibilityAssignerFunction matGUI;
        private RawInputTouch touch;
        private readonly Timer profilingTimer;
        private bool profiling;
        private ScreenID screenId;
        private readonly ApplicationViewRegistrationTimer appViewHeartbeat = new ApplicationViewRegistrationTimer();
        private readonly Dictionary<int, int> messageCounts = new Dictionary<int, int>();

        #endregion

        #region Construction and destruction.

        /// <summary>
        /// Create a new instance of the ApplicationViewMainWindow class with default values.
        /// </summary>
        /// <param name="traceName">The name for the app used for tracing</param>
        /// <param name="systemStartSequencerId">This is used for saved window attributes.</param>
        protected ApplicationViewMainWindow(string traceName, string systemStartSequencerId) : base()
        {
            this.traceSource = new SeverityTraceSource(traceName, SourceLevels.Warning);

            // The instance is not kept here; the rest of the class reaches it through
            // TheSavedWindowAttributeData.
            new SavedWindowAttributeData(this.traceSource, systemStartSequencerId);
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ScreenConfiguration.Instance.OnScreenChanged += this.ScreenConfiguration_OnScreenChanged;
            }

            WindowState = WindowState.Normal;
            if (IsSolsaApp)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"ApplicationViewMainWindow: Started in solsa mode, Windowstate:{WindowState}   Arg line in its entirety:{Environment.CommandLine}");

                KeyDown += MainWindow_KeyDown;
                SystemStartSequencerClient.Instance.BringToFrontRequestReceived += this.BringSelfToFront;
                SystemStartSequencerClient.Instance.ResetWindowAttributesRequestReceived += this.ResetWindowAttributes;
                Initialized += this.MainWindowOnInitialised;
                Loaded += this.MainWindowOnLoaded;
            }
            StateChanged += this.ApplicationViewMainWindow_StateChanged;

            Stylus.SetIsPressAndHoldEnabled(this, false);

            matGUI = new WindowVisibilityAssignerFunction(this, new FunctionId("App.Visible", AssignerRegularity.Occasional, 0, 0));

            CmdLevel treeLevel = Singleton<Interp>.Instance.FindOrAddLevel(traceName, "Screen configuration test commands").FindOrAddLevel("Main", "Mainwindow commands");

            treeLevel.AddCmd(new Cmd("Resize", "Set resize mode for Window : NoResize, CanMinimize, CanResize, CanResizeWithGrip,", SetResizeMode, new OptionalArgument("resize", "NoResize, CanMinimize, CanResize, CanResizeWithGrip.")));
            treeLevel.AddCmd(new Cmd("Style", "Set window style for Window : None, SingleBorderWindow, ThreeDBorderWindow, ToolWindow,", SetWindowStyle, new OptionalArgument("style", "None, SingleBorderWindow, ThreeDBorderWindow, ToolWindow,.")));
            treeLevel.AddCmd(new Cmd("Debug", "Show debug information", DebugWindowState));
            treeLevel.AddCmd(new Cmd("Jiggle", "Jiggle the window position", JiggleMe));
            treeLevel.AddCmd(new Cmd("MINimise", "Minimise this app's Window", MinimiseWindow));
            treeLevel.AddCmd(new Cmd("MAXimise", "Maximise this app's Window", MaximiseWindow));
            treeLevel.AddCmd(new Cmd("SetScreen", "Try to set the window to a screen", SetScreenCommand, new OptionalArgument("screen", "Internal1, Internal3, External etc.")));
            treeLevel.AddCmd(new Cmd("ToggleProfiling", "Toggle the profiling state", ToggleProfiling));
            if (ProcessUtil.DisplayFullScreen)
            {
                treeLevel.AddCmd(new Cmd("Identify", "Identify this application on screen if visible", IdentifyInstance));
            }

            // A dueTime of 0 with period 0 makes the timer fire once straight away and then stop,
            // until ToggleProfiling changes it.
            profilingTimer = new Timer(DisplayProfilingInformation, null, 0, 0);

            ScreenID = ScreenID.One;

            this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Window '{Title}' on screen ID '{ScreenID}' window state '{WindowState}'.");
        }

        /// <summary>
        /// Raised when the screen of this window has been set.
        /// </summary>
        public event EventHandler ScreenIDChanged;


        #endregion

        #region Public properties

        /// <summary>
        /// The screen that this main window is displayed on.
        /// </summary>
        public ScreenID ScreenID
        {
            get { return screenId; }
            protected set { screenId = value; }
        }


        #endregion


        #region Private Properties

        private bool IsSolsaApp
        {
            get
            {
                return !ProcessUtil.IsOnAConsole  && !ProcessUtil.PretendOnAConsole;
            }
        }


        #endregion

        #region Event Handling

        /// <summary>
        /// Respond to the SSC request to bring to self to the front
        /// </summary>
        /// <param name="sender">The <see cref="SystemStartSequencerClient"/> instance</param>
        /// <param name="e">The empty event args. They are not used</param>
        void BringSelfToFront(object sender, EventArgs e)
        {
            Dispatcher.Invoke((Action)BringSelfToFront);
        }

        /// <summary>
        /// Respond to the SSC request to reset window attributes.
        /// </summary>
        /// <param name="sender">The <see cref="SystemStartSequencerClient"/> instance</param>
        /// <param name="e">The empty event args. They are not used</param>
        void ResetWindowAttributes(object sender, EventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0,
                "Resetting Window Attributes");
            // Defaults are reset on the calling thread, and the window then takes the new values
            // on the UI thread.
            SavedWindowAttributeData.TheSavedWindowAttributeData.ResetToDefaults();
            Dispatcher.Invoke((Action)ResetWindowAttributes);
        }

        /// <summary>
        /// Notify the ApplicationViewMainWindow that the control is initialised.
        /// </summary>
        /// <param name="sender">
        /// Unused.
        /// </param>
        /// <param name="e">
        /// Unused.
        /// </param>
        protected void MainWindowOnInitialised(object sender, EventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0,
                "MainWindowOnInitialised: The Window Initialised event has fired.");
            SavedWindowAttributeData sawData = SavedWindowAttributeData.TheSavedWindowAttributeData;
	            
            double CurrentWidthWithBorders = ScreenUtils.GetWidthWithBorders(this.Width);
            sawData.SetDefaults(ScreenUtils.GetHeightWithBorders(this.Height), CurrentWidthWithBorders, WindowState);

            if (Environment.GetCommandLineArgs().Any(x => x == "-restoreWindow"))
            {
                // Update saved states if window is initialising after being minimised
                // or maximised 
                savedWindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
                if (SavedWindowAttributeData.TheSavedWindowAttributeData.LoadWindowAttributes())
                {
                    WindowStyle = SavedWindowAttributeData.TheSavedWindowAttributeData.Style;
                    Top = SavedWindowAttributeData.TheSavedWindowAttributeData.Top;
                    Left = SavedWindowAttributeData.TheSavedWindowAttributeData.Left;
                    Width = SavedWindowAttributeData.TheSavedWindowAttributeData.Width;
                    Height = SavedWindowAttributeData.TheSavedWindowAttributeData.Height;
                    WindowState = SavedWindowAttributeData.TheSavedWindowAttributeData.State;
                }

                if (Environment.GetCommandLineArgs().Any(x => x == "-minimised"))
                {
                    WindowState = WindowState.Minimized;
                }
                else if (WindowState == WindowState.Maximized)
                {
                    // App is already maximized so we need to 
                    // set it to normal and then back to maximised after
                    // it has finished being loaded.
                    WindowState = WindowState.Normal;
                    postLoadMaximised = true;
                }

                // Any borderless or other style is shown as SingleBorderWindow until load and then
                // set to None in MainWindowOnLoaded. A saved ToolWindow or ThreeDBorderWindow
                // therefore also comes back as None.
                if (WindowStyle != WindowStyle.SingleBorderWindow)
                {
                    WindowStyle = WindowStyle.SingleBorderWindow;
                    postLoadStyleNone = true;
                }
            }
        }

        /// <summary>
        /// Notify the ApplicationViewMainWindow that the control has been loaded.
        /// </summary>
        /// <param name="sender">
        /// Unused.
        /// </param>
        /// <param name="e">
        /// Unused.
        /// </param>
        protected void MainWindowOnLoaded(object sender, EventArgs e)
        {
            traceSource.TraceEvent(TraceEventType.Verbose, 0, "MainWindowOnLoaded: The Window Loaded event has fired.");

            if (Environment.GetCommandLineArgs().Any(x => x == "-restoreWindow"))
            {
                // Both flags are only set under -restoreWindow in MainWindowOnInitialised, so this
                // block applies the deferred style and state once and then clears the flags.
                if (postLoadStyleNone)
                {
                    WindowStyle = WindowStyle.None;
                    postLoadStyleNone = false;
                }
                if (postLoadMaximised)
                {
                    WindowState = WindowState.Maximized;
                    postLoadMaximised = false;
                }
            }
        }

        /// <summary>
        /// Notify the ApplicationViewMainWindow that a key was pressed.
        /// </summary>
        /// <param name="sender">
        /// Unused.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F11 || e.Key == Key.Escape)
            {
                if (WindowStyle != WindowStyle.None && e.Key == Key.F11)
                {
                    // Going through Normal before Maximized makes the maximise re-run with the new
                    // borderless style, so the window covers the full screen rather than keeping
                    // the bordered maximised size.
                    this.WindowStyle = WindowStyle.None;
                    WindowState = WindowState.Normal;
                    WindowState = WindowState.Maximized;
                    return;
                }

                // Escape, or F11 while already borderless, goes back to a bordered Normal window.
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Attach the event handlers for any clients.
        /// </summary>
        protected virtual void AttachEventHandlers()
        {
            SystemEvents.PowerModeChanged += this.SystemEvents_PowerModeChanged;
        }

        #endregion

        #region Public Implementation

        /// <summary>
        /// Register with the applicationviewcontroller to be told about changes in our visibility.
        /// Register our control as part of the users world view.
        /// </summary>
        /// <remarks>
        /// Create the view model when the correct thread is present,
        /// Then attach event handlers.
        /// Then register the visibility of this control with the register.
        /// </remarks>
        public void RegisterWithApplicationViewController()
        {
            // Registration can be called from any thread, but DataContext and the window handle
            // must be read on the UI thread, so the call re-queues itself and returns.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(RegisterWithApplicationViewController));
                return;
            }

            var skeletonRootViewModel = DataContext as SkeletonRootViewModel;
            if (skeletonRootViewModel != null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Window '{Title}' on screen ID '{ScreenID}' registering with controller.");

                // Register with the controller
                RegisterViewMenuItem(skeletonRootViewModel.ApplicationId, skeletonRootViewModel.ApplicationName);
                skeletonRootViewModel.ApplicationViewSelectionChanged += Root_ApplicationViewSelectionChanged;
            }
            else
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"Window '{Title}' on screen ID '{ScreenID}' cannot register with the application view controller.");
            }

            // Process information is cached, so it is refreshed first. Otherwise MainWindowHandle
            // can still be zero or stale when it is read after the window is created.
            Process.GetCurrentProcess().Refresh();
            mainWindowHandle = Process.GetCurrentProcess().MainWindowHandle;

            // The heartbeat gets the handle even when there is no SkeletonRootViewModel, although
            // no heartbeat is started in that case.
            this.appViewHeartbeat.SetMainWindowHandle(mainWindowHandle);
        }

        /// <summary>
        /// Register with the ApplicationViewController.
        /// </summary>
        /// <param name="applicationId">The identifier for this application.</param>
        /// <param name="applicationName">The name item for this application.</param>
        void RegisterViewMenuItem(long applicationId, ScreenViewMenuRootItem applicationName)
        {
            this.appViewHeartbeat.Initialise(applicationId, applicationName, ScreenID);
            this.appViewHeartbeat.SetTimer();
        }

        /// <summary>
        /// Stop the timer on the ApplicationViewHeartBeat.
        /// </summary>
        public void StopAliveTimer()
        {
            this.appViewHeartbeat.StopTimer();
        }

        #pragma warning disable SA1202
        /// <summary>
        /// Get a reference to a function that will reset inactivity in the disable app,
        /// to prevent it from hiberating into a closed state.
        /// </summary>
        /// <returns>A method, or null if not implemented in this app.</returns>
        protected virtual Action GetHibernationResetInactivityFunction()
        {
            return null;
        }
        #pragma warning restore SA1202

        #endregion

        #region Implementation

        /// <summary>
        /// Called after the source of the Window is initialized.
        /// </summary>
        /// <param name="e">
        /// The <see cref="EventArgs"/> value that contains the event data.
        /// </param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Call the base class.
            base.OnSourceInitialized(e);

            // Attach a hook to the Window.
            var hwndSource = PresentationSource.FromVisual(this) as HwndSource;
            PriroraAssert.Assert(hwndSource != null, "Invalid source when creating ApplicationViewMainWindow");

            this.traceSource.TraceEvent(TraceEventType.Information, 0,
                $"Window '{Title}' initialised to {ScreenID}.");
            // An unconfigured screen is skipped at start-up so that ScreenNotFound is not reported
            // before any screen event has happened.
            if (ScreenConfiguration.Instance.HasScreenType(ScreenID))
            {
                SetScreen(ScreenID);
            }

            // The hook is added after the first positioning, so the position enforcement in
            // WindowHook only covers later moves.
            hwndSource.AddHook(WindowHook);

            if (Options.Options.UsesRawTouchInput)
            {
                Action resetHibernationFunction = GetHibernationResetInactivityFunction();
                this.touch = new RawInputTouch(resetHibernationFunction);
            }
        }

        /// <summary>
        /// Set the screen to one of the constants.
        /// </summary>
        /// <param name="screenId"> The screen to set the window to. </param>
        protected void SetScreen(ScreenID screenId)
        {
            this.ScreenID = screenId;
            this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Set window '{Title}' to screen {screenId}");

            // we'll try to set the screen when we are instantiated. since we might not know about the screen correctly
            // this is probably always the case with its use in the designer, we'll just exit here.
            if (DesignerProperties.GetIsInDesignMode(this) || screenId == ScreenID.Unknown)
            {
                return;
            }

            if (ScreenConfiguration.Instance.HasScreenType(screenId))
            {
                // Do not position the window if the app is not full screen and not on a small display.
                if (ProcessUtil.DisplayFullScreen || ScreenIDHelpers.IsSmallDisplay(screenId))
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Positioning window '{Title}' to screen {screenId}");

                    Rectangle rect = ScreenConfiguration.Instance.GetBoundsForScreenId(screenId);
                    DisplayOnScreen(rect);
                }
            }
            else
            {
                this.traceSource.TraceEvent(TraceEventType.Warning, 0, $"Unable to SetScreen {ScreenID}. Screen wasn't in the ScreenConfiguration");
                ScreenNotFound(screenId);
            }


            // This is raised for both found and missing screens, so a handler must not assume the
            // window was moved.
            ScreenIDChanged?.Invoke(this, EventArgs.Empty);

        }

        /// <summary>
        /// Handle the case when a screen is disconnected or no longer detected.
        /// The derived class may handle this however it chooses, defaulting to
        /// ceasing to display on the defunct screen.
        /// </summary>
        /// <param name="screenId">The identified screen</param>
        /// <param name="screenDeviceId">The Device Id of the screen</param>
        protected virtual void ScreenRemoved(ScreenID screenId, string screenDeviceId)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Window '{Title}' notified Screen {screenId} removed. DeviceId {screenDeviceId}");
        }

        /// <summary>
        /// Handle a screen configuration event for when a screen is not configured.
        /// </summary>
        /// <param name="screenId">The unconfigured screen</param>
        protected virtual void ScreenNotFound(ScreenID screenId)
        {
            // A missing screen is logged as an error only on a console and for screens other than
            // Five; under Solsa or on Five it is information only.
            bool onChannel = screenId != ScreenID.Five && !IsSolsaApp;
            this.traceSource.TraceEvent(onChannel ? TraceEventType.Error : TraceEventType.Information, 0,
                $"Screen {screenId} not detected.");
        }

        /// <summary>
        /// Handle the event when a screen is detected and we have configured this app to use it.
        /// </summary>
        /// <param name="screenId">The newly detected screenId</param>
        protected virtual void ScreenAdded(ScreenID screenId)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0,
                $"Window '{Title}' notified screen {screenId} added.");
        }

        /// <summary>
        /// Move and size the window to fit the parent screen.
        /// </summary>
        /// <param name="screenRectangle">
        /// The device rectangle defining where the window goes.
        /// The device DPI scaling is taken out so that the window covers the same area.
        /// </param>
        private void DisplayOnScreen(Rectangle screenRectangle)
        {
            this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"DisplayOnScreen {Title} Style {WindowStyle} resize {ResizeMode}.");
            this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"DisplayOnScreen currently ({Left},{Top},{Width},{Height}).");

            // Always use unity scaling when making this call as we take care of device DPI scaling below
            double dpiScaleX = 1.0;
            double dpiScaleY = 1.0;

            var source = PresentationSource.FromVisual(this);
            // The bounds are device pixels while Left, Top, Width and Height are
            // device-independent units. With 150% scaling M11 is 1.5, so a 1920-pixel-wide screen
            // at x 3840 becomes Left 2560 and Width 1280. Before the window has a presentation
            // source the scale stays 1.0.
            if (source?.CompositionTarget != null)
            {
                Matrix m = source.CompositionTarget.TransformToDevice;
                dpiScaleX = m.M11;
                dpiScaleY = m.M22;
            }

            Left = screenRectangle.Left / dpiScaleX;
            Top = screenRectangle.Top / dpiScaleY;
            Width = screenRectangle.Width / dpiScaleX;
            Height = screenRectangle.Height / dpiScaleY;
            // Style and resize mode are set after the size so the window ends up borderless and
            // fixed over exactly the screen rectangle.
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;

            this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Window '{Title}' displayed on {ScreenID} at ({Left},{Top},{Width},{Height}).");
        }


        /// <summary>
        /// Handle messages posted to the window.
        /// </summary>
        /// <param name="hwnd">
        /// Not used
        /// </param>
        /// <param name="msg">
        /// The message information
        /// </param>
        /// <param name="wParam">
        /// The activation state for WM_ACTIVATE.
        /// </param>
        /// <param name="lParam">
        /// The WINDOWPOS structure for WM_WINDOWPOSCHANGING.
        /// </param>
        /// <param name="handled">
        /// A reference value that represents true or false.
        /// Set when a window message has been handled.
        /// </param>
        /// <returns>
        /// A pointer.
        /// </returns>
        private IntPtr WindowHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Track the number of times each message occurs if this is switched on.
            if (profiling)
            {
                // The hook runs on the UI thread while DisplayProfilingInformation runs on a timer
                // thread, so both sides take this lock on the dictionary.
                lock (messageCounts)
                {
                    if (messageCounts.ContainsKey(msg))
                    {
                        messageCounts[msg]++;
                    }
                    else
                    {
                        // First occurrence
                        messageCounts[msg] = 1;
                    }
                }
            }

            switch (msg)
            {
                case WmWindowPosChanging:
                    if ((ProcessUtil.DisplayFullScreen || ScreenIDHelpers.IsSmallDisplay(ScreenID)) && ScreenConfiguration.Instance.HasScreenType(ScreenID))
                    {
                        Rectangle requiredBounds = ScreenConfiguration.Instance.GetBoundsForScreenId(ScreenID);
                        // Only fully covered or small-display windows are pinned to their screen
                        // bounds here; other windows move freely. The WINDOWPOS in lParam is
                        // rewritten before Windows applies it, so a drag or resize snaps back to
                        // the configured rectangle.
                        ScreenUtils.EnforceWindowPosition(requiredBounds, lParam, null);
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, $"WM_WINDOWPOSCHANGING screen {ScreenID} '{Title}' enforcing window position to {requiredBounds})");
                    }

                    // Leaving handled false lets WPF and the default window procedure still
                    // process the altered WINDOWPOS; setting it true would stop the move reaching
                    // WPF layout.
                    handled = false;
                    break;

                case WmActivate:
                    if (IsSolsaApp)
                    {
                        InformOfVisibilityChangeFromWmActiveStatus(wParam);
                    }
                    break;

                case WmDisplayChange:
                    // WM_DISPLAYCHANGE is marked handled so WPF does not re-lay out the window on
                    // a resolution change; screen moves are driven by
                    // ScreenConfiguration_OnScreenChanged instead.
                    handled = true;
                    break;
            }
            return (IntPtr.Zero);
        }

        /// <summary>
        /// Notify the controller of a visibility change from the activation state of a WM_ACTIVATE message.
        /// </summary>
        /// <param name="wParam">
        /// The activation state.
        /// </param>
        private void InformOfVisibilityChangeFromWmActiveStatus(IntPtr wParam)
        {
            try
            {
                // WmActivation message contains visibility information
                int notificationReason = wParam.ToInt32();

                // MSDN: WA_INACTIVE 0: Deactivated.
                if (notificationReason == 0)
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"InformOfVisibilityChangeFromWmActiveStatus called with WA_INACTIVE.");
                    UpdateControllerVisibilityChange(false);
                }

                // MSDN: WA_ACTIVE 1: Activated by means other than a mouse click (for example, by use of the keyboard).
                if (notificationReason == 1)
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"InformOfVisibilityChangeFromWmActiveStatus called with WA_ACTIVE.");
                    UpdateControllerVisibilityChange(true);
                }

                // MSDN: WA_CLICKACTIVE 2: Activated by a mouse click.
                if (notificationReason == 2)
                {
                    this.traceSource.TraceEvent(TraceEventType.Information, 0, $"InformOfVisibilityChangeFromWmActiveStatus called with WA_CLICKACTIVE.");
                    UpdateControllerVisibilityChange(true);
                }
            }
            catch (Exception e)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"InformOfVisibilityChangeFromWmActiveStatus threw: {e}");
            }
        }

        /// <summary>
        /// Respond to changed screens.
        /// </summary>
        /// <param name="screenSettings">The screen that changed</param>
        /// <param name="screenOperation">The thing that happened</param>
        void ScreenConfiguration_OnScreenChanged(ScreenSettings screenSettings, ScreenOperation screenOperation)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Screen events can come from another thread; the handler re-queues itself on the
                // UI thread with the same arguments.
                this.Dispatcher.BeginInvoke(new ScreenChangedDelegate(ScreenConfiguration_OnScreenChanged), screenSettings, screenOperation);
                return;
            }

            // Only events for this window's own screen are acted on.
            if (screenSettings.Id != ScreenID)
            {
                return;
            }
            this.traceSource.TraceEvent(TraceEventType.Verbose, 0, "ApplicationViewMainWindow::ScreenConfiguration_OnScreenChanged() " + $"Screen={screenSettings.Name}, Window={Title}, operation {screenOperation}");
            switch (screenOperation)
            {
                case ScreenOperation.Remove:
                    ScreenRemoved(ScreenID, screenSettings.DeviceId);
                    // notify the status bar that a screen has been disconnected
                    StatusBar.SendMessage(new WarningMsgEventArgs("Screen " + screenSettings.Name + " disconnected.", MsgAssignerArgs.StatusMessageDuration.Medium, default(Guid)));
                    // though if we are not configured to display here, and we are on the windows desktop
                    // we need normal borders
                    if (!ScreenConfiguration.Instance.HasScreenType(ScreenID) && IsSolsaApp)
                    {
                        WindowStyle = WindowStyle.SingleBorderWindow;
                        ResizeMode = ResizeMode.CanResize;
                    }

                    break;

                // A flip and a newly added screen both re-run SetScreen to put the window back on
                // the new bounds; only an add reports ScreenAdded and a status message.
                case ScreenOperation.Change:
                case ScreenOperation.Add:
                    if (screenOperation == ScreenOperation.Add)
                    {
                        // notify the status bar that a screen has come up
                        ScreenAdded(ScreenID);
                        StatusBar.SendMessage(
                            new StatusMsgEventArgs("Screen " + screenSettings.Name + " connected.", MsgAssignerArgs.StatusMessageDuration.Medium));
                    }
                    SetScreen(ScreenID);
                    break;
            }
        }

        /// <summary>
        /// An event handler to notify that a corresponding property's value is going to change.
        /// Note that, we can also use 'OnVisibilityChanged <see cref="Window.IsVisibleProperty"/>' event. We don't because it didn't work all the time. 
        /// For example if the app was in the background and the app was clicked, Visibility changed event didn't fire at the time. 
        /// This resulted in on/off toggle being out of sync and in turn leading to incorrect control icon overlay popup activation.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Ignored.</param>
        void ApplicationViewMainWindow_StateChanged(object sender, EventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Verbose, 0,
                $"Window '{Title}' on screen ID '{ScreenID}' state changed is now {WindowState}.");

            switch (WindowState)
            {
                case WindowState.Minimized:
                    UpdateControllerVisibilityChange(false);
                    break;

                case WindowState.Normal:
                case WindowState.Maximized:
                    // Only Normal and Maximized are remembered, so restoring from minimised goes
                    // back to the last visible state.
                    savedWindowState = WindowState;
                    UpdateControllerVisibilityChange(true);
                    break;

                default:
                    this.traceSource.TraceEvent(TraceEventType.Error, 0,
                        "ApplicationViewMainWindow_StateChanged Window state not recognised.");
                    break;
            }
        }

        /// <summary>
        /// Update the controller of the visibility change event.
        /// </summary>
        /// <param name="visible">
        /// Indicates whether or not the window is visible.
        /// </param>
        protected virtual void UpdateControllerVisibilityChange(bool visible)
        {
            var skeletonRootViewModel = DataContext as SkeletonRootViewModel;

            if (skeletonRootViewModel != null)
            {
                this.traceSource.TraceEvent(TraceEventType.Information, 0, $"Window '{Title}' on screen ID '{ScreenID}' updating controller visible {visible}.");

                skeletonRootViewModel.UpdateApplicationVisibility(ScreenID, visible);
            }

            // Tell the front panel about this change of visibility
            if (matGUI != null)
            {
                matGUI.SendToDisplays(visible ? LedValueEventArgs.On : LedValueEventArgs.Off);
                this.traceSource.TraceEvent(TraceEventType.Information, 0, "Visibility state changed has occurred : {0}", visible);
            }
        }

        /// <summary>
        /// Raised when the a application was selected or unselected for display from the application view controller.
        /// </summary>
        /// <param name="sender">
        /// Unused.
        /// </param>
        /// <param name="e">
        /// The event's data.
        /// </param>
        void Root_ApplicationViewSelectionChanged(object sender, ApplicationViewSelectionEventArgs e)
        {
            this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Window {Title} on ScreenID {ScreenID} selection changing. " + $"Screen {e.ScreenId}, Show {e.Show}, State {WindowState}.");

            bool returnVal = false;

            // We don't care which screen is to be activated, only the controller does.
            this.appViewHeartbeat.SetRegistrationActive();

            if (e.Show)
            {
                ApplicationViewSelectionStateChanged(true, traceSource.Name);

                if (ScreenID != e.ScreenId)
                {
                    SetScreen(e.ScreenId);
                    // Update the screen id on the ApplicationId registered in the ApplicationViewController
                    this.appViewHeartbeat.SetScreenId(e.ScreenId);
                }

                if (ProcessUtil.DisplayFullScreen)
                {
                    // On full-screen consoles the window is shown through Win32 with the handle
                    // taken at registration. SW_RESTORE is used when the window is iconic so it
                    // comes back un-minimised, and SW_SHOW is used otherwise.
                    User32.SetForegroundWindow(mainWindowHandle);
                    var nCmdShow = User32.IsIconic(mainWindowHandle) ? User32.ShowWindowCommand.Restore : User32.ShowWindowCommand.Show;
                    returnVal = User32.ShowWindow(mainWindowHandle, nCmdShow);
                }
                else
                {
                    this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Not on a console showing application view {Title} on Screen {ScreenID}");

                    if (WindowState == WindowState.Minimized)
                    {
                        WindowState = savedWindowState;
                    }
                    // Setting Topmost on and then off again brings the window to the front without
                    // leaving it always on top.
                    Topmost = true;
                    Topmost = false;
                }

                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Window {Title} on ScreenID {ScreenID} " + $"selection changed. Screen {e.ScreenId}, Show {e.Show}, return value {returnVal} , State {WindowState}.");
            }
            else
            {
                ApplicationViewSelectionStateChanged(false, traceSource.Name);

                if (ProcessUtil.DisplayFullScreen)
                {
                    // Full-screen windows are hidden outright; on the desktop the window only
                    // loses Topmost and stays visible.
                    returnVal = User32.ShowWindow(mainWindowHandle, User32.ShowWindowCommand.Hide);
                }
                else
                {
                    Topmost = false;
                }


                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, $"Window {Title} on ScreenID {ScreenID} " + $"selection changed. Screen hidden {returnVal} - OnAConsole {ProcessUtil.DisplayFullScreen || ProcessUtil.PretendOnAConsole}.");
            }
        }

        /// <summary>
        /// On resume ensure the mouse pointer is on the primary screen.
        /// </summary>
        /// <param name="sender">The object that sends the event</param>
        /// <param name="e">The arguments class instance</param>
        private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // Only a resume needs handling
            switch (e.Mode)
            {
                case (PowerModes.Resume):
                    // Only console runs move the cursor, to the bottom-left corner of the primary
                    // screen.
                    if (!IsSolsaApp)
                        ScreenConfigurationLib.Win32API.SetCursorPos(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom);
                    break;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Start or stop counting messages in according with the state of profiling.
        /// </summary>
        void ToggleProfiling()
        {
            profiling = !profiling;
            // Profiling fires the timer at once and then every second. Turning it off uses dueTime
            // 0 with period 0, which still fires one last time to print and clear the counts.
            int interval = profiling ? 1000 : 0;

            // Update our profiling timer with the chosen dueTime and period
            profilingTimer.Change(0, interval);
            Console.WriteLine($"Toggled to profiling to {profiling}");
        }

        /// <summary>
        /// Display profiling information, if any, then clear the collected information
        /// </summary>
        /// <param name="state">Unused</param>
        void DisplayProfilingInformation(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ApplicationViewController.DisplayProfilingInformation"); // Set Debug Name
                lock (messageCounts)
                {
                    foreach (KeyValuePair<int, int> kvp in messageCounts)
                    {
                        Console.WriteLine(
                            $"Message {kvp.Key} happened {kvp.Value} times.");
                    }

                    // Counts are cleared after each report, so each printout covers only the time
                    // since the previous tick.
                    messageCounts.Clear();
                }

                Console.WriteLine("------------------------");
            }
            catch (Exception)
            {
                // Exceptions are swallowed on this timer thread unless the process is set to
                // terminate on unhandled exceptions.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName(); // Clear Debug Name
            }
        }

        /// <summary>
        /// Try to position the window on a screen ready for displaying full screen.
        /// </summary>
        /// <param name="userArgs">Command supplied arguments</param>
        void SetScreenCommand(UserArgumentValues userArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Console commands run off the UI thread, so each one re-queues itself on the
                // dispatcher before touching the window.
                Dispatcher.BeginInvoke(new Action(() => SetScreenCommand(userArgs)));
                // We need to be on the correct thread to modify the UI.
                return;
            }
            ScreenID screenId;

            // An argument that is missing or does not parse leaves the window unchanged and prints
            // nothing.
            if (userArgs.GetEnumValueForArgument("screen", out screenId))
            {
                this.SetScreen(screenId);
                return;
            }
        }

        /// <summary>
        /// Horizonal jiggles the window left and right.
        /// </summary>
        void JiggleMe()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(JiggleMe)); // We need to be on the correct thread to modify the UI.
                return;
            }
            Left++;
            // This sleeps the UI thread, so the window does not repaint or take input for 100 ms.
            Thread.Sleep(100);
            Left--;
        }

        /// <summary>
        /// Displays information the main window's window state..
        /// </summary>
        void DebugWindowState()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(DebugWindowState)); // We need to be on the correct thread to look at the UI.
                return;
            }

            Console.WriteLine("Window name '" + Title + "'");
            Console.WriteLine($" ScreenId  {ScreenID}");
            Console.WriteLine($" Position ({Left},{Top}) ({Width},{Height})");
            Console.WriteLine($" WindowStyle {WindowStyle}");
            Console.WriteLine($" WindowState {WindowState}");
            Console.WriteLine($" ResizeMode {ResizeMode}");
        }

        /// <summary>
        /// Test changing resize styles.
        /// </summary>
        /// <param name="userArgs">Command supplied arguments</param>
        void SetResizeMode(UserArgumentValues userArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => SetResizeMode(userArgs))); // We need to be on the correct thread to modify the UI.
                return;
            }
            ResizeMode newResizeMode;

            if (userArgs.GetEnumValueForArgument("resize", out newResizeMode))
            {
                ResizeMode = newResizeMode;
                return;
            }

            Console.WriteLine($"Current ResizeMode is {ResizeMode}");
        }

        /// <summary>
        /// Test changing window styles.
        /// </summary>
        /// <param name="userArgs">Command supplied arguments</param>
        void SetWindowStyle(UserArgumentValues userArgs)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => SetWindowStyle(userArgs))); // We need to be on the correct thread to modify the UI.
                return;
            }
            WindowStyle newWindowStyle;

            if (userArgs.GetEnumValueForArgument("style", out newWindowStyle))
            {
                WindowStyle = newWindowStyle;
                return;
            }

            Console.WriteLine($"Current WindowStyle is {WindowStyle}");
        }

        /// <summary>
        /// Maximize the main window.
        /// </summary>
        void MaximiseWindow()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(MaximiseWindow)); // We need to be on the correct thread to modify the UI.
                return;
            }
            WindowState = WindowState.Maximized;
        }

        /// <summary>
        /// Minimise the main window.
        /// </summary>
        void MinimiseWindow()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(MinimiseWindow)); // We need to be on the correct thread to modify the UI.
                return;
            }
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Display the name of the application if it is active and on the current display.
        /// </summary>
        void IdentifyInstance()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(IdentifyInstance)); // We need to be on the correct thread to modify the UI.
                return;
            }

            // Identify only shows something when the window is visible, since the popup is placed
            // over this window.
            if (!User32.IsWindowVisible(mainWindowHandle))
            {
                return;
            }

            string appName = "Unknown";
            var skeletonRootViewModel = DataContext as SkeletonRootViewModel;

            if (skeletonRootViewModel != null)
            {
                appName = skeletonRootViewModel.ApplicationName.ToString();
            }

            ShowIdentificationPopup(appName);
        }

        /// <summary>
        /// Display the given name in a popup for a short while.
        /// This is used by the Identify command.
        /// </summary>
        /// <param name="message">Our application name to display</param>
        void ShowIdentificationPopup(string message)
        {
            var popUp = new Popup();
            double pixelsPerDip = VisualTreeHelper.GetDpi(this).PixelsPerDip;
            var formattedApplicationName = new FormattedText(
                message,
                CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Verdana"), FontStyles.Normal, FontWeights.ExtraBold, FontStretches.Normal),
                72,
                Brushes.White,
                pixelsPerDip);

            var drawingVisual = new DrawingGroup();
            // Retrieve the DrawingContext in order to create new drawing content.
            using (var drawingContext = drawingVisual.Open())
            {
                // Draw a formatted text string into the DrawingContext
                drawingContext.DrawText(formattedApplicationName, new Point(Width / 2, Height / 2));
            }
            var image = new Image();
            var drawingImage = new DrawingImage(drawingVisual);
            image.Source = drawingImage;
            popUp.AllowsTransparency = true;
            popUp.Placement = PlacementMode.Center;
            popUp.PlacementTarget = this;
            popUp.Child = image;
            // StaysOpen false lets any click elsewhere close the popup before the timer runs out.
            popUp.StaysOpen = false;
            popUp.IsOpen = true;

            var popupTimer = new DispatcherTimer();

            popupTimer.Interval = TimeSpan.FromSeconds(2);

            popupTimer.Start();
            // Tick is attached after Start. This still works because the first tick is raised on
            // the same dispatcher after two seconds, and it closes the popup and stops the timer
            // once.
            popupTimer.Tick += (s, e) =>
            {
                popUp.IsOpen = false;
                popupTimer.Stop();
            };
        }

        void BringSelfToFront()
        {
            // Bringing the window to the front always asks for screen One, so a window on another
            // screen is moved to One first.
            Root_ApplicationViewSelectionChanged(this, new ApplicationViewSelectionEventArgs { Show = true, ScreenId = ScreenID.One });
            UpdateControllerVisibilityChange(true);
        }

        void ResetWindowAttributes()
        {
            // The offsets are taken before the window moves, so satellite windows shift by the
            // same amount. For example, a saved Left of 100 with a current Left of 40 gives dx 60.
            double dx = SavedWindowAttributeData.TheSavedWindowAttributeData.Left - Left;
            double dy = SavedWindowAttributeData.TheSavedWindowAttributeData.Top - Top;

            Top = SavedWindowAttributeData.TheSavedWindowAttributeData.Top;
            Left = SavedWindowAttributeData.TheSavedWindowAttributeData.Left;
            Width = SavedWindowAttributeData.TheSavedWindowAttributeData.Width;
            Height = SavedWindowAttributeData.TheSavedWindowAttributeData.Height;
            WindowStyle = SavedWindowAttributeData.TheSavedWindowAttributeData.Style;
            // State is set last so that Maximized or Minimized is applied on top of the restored
            // normal bounds.
            WindowState = SavedWindowAttributeData.TheSavedWindowAttributeData.State;

            ResetSatelliteWindowsPositions(dx, dy);
        }
        #endregion
    }
}
