/*
 * Base WPF window that pins itself to one configured physical screen and keeps it there. SetScreen
 * looks up that screen's pixel bounds in the shared ScreenConfiguration, and DisplayOnScreen
 * converts them to device-independent units. A Win32 message hook re-applies those bounds on every
 * position change and raises DisplayChanged when the display resolution changes. Screen add,
 * change and remove notifications, and call-to-screen LED events on systems with a KVM card, can
 * arrive on other threads; they are marshalled to the dispatcher before SetScreen runs again. A
 * timer thread can print a per-message histogram collected by the hook.
 */
namespace PRIRORA.GUICommon
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using AssignerLib;
    using MultiTouchDrivers;
    using NetworkTypes;
    using Options;
    using ScreenConfigurationLib;
    using Severity;
    using PRIRORA.WpfCustomControls;
    using TempestUtils;
    using UtilsLib;

    public class FrontPanelWindow : AppMenuWindow, ICanChangeDisplay
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FrontPanelWindow", SourceLevels.Warning, !UtilsLib.Platform.ProcessUtil.IsInDesignMode);
        /// <summary>
        /// Created only when the options report a KVM card and Assigner.TheAssigner exists; the
        /// Loaded handler relies on that pairing.
        /// </summary>
        private AutoEventAssignerControl m_callToScreenLeftCtrl;
        private ScreenID m_screenId;
        private RawInputTouch m_multitouch;
        /// <summary>
        /// Set by subclasses; when true, OnSourceInitialized does not create a raw touch input
        /// reader.
        /// </summary>
        protected bool m_isSecondaryWindow;
        /// <summary>
        /// Built with due time 0 and period 0, so it fires once right away and then stays idle
        /// until ToggleProfiling changes it.
        /// </summary>
        private readonly Timer m_profiler;
        private bool m_isProfiling;
        /// <summary>
        /// Lock shared by the UI-thread message hook, which fills the histogram, and the timer
        /// callback, which prints and clears it.
        /// </summary>
        private readonly object data = new object();
        /// <summary>
        /// Maps a window message number to how many times it arrived since the last dump.
        /// </summary>
        private readonly Dictionary<int, int> histogram = new Dictionary<int, int>();

        public FrontPanelWindow()
        {
            // In the designer no subscription is made, so screen changes never reach the window
            // there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                ScreenConfiguration.Instance.OnScreenChanged += this.ScreenConfiguration_OnScreenChanged;
            }

            if (Options.HasKvmCard)
            {
                if (Assigner.TheAssigner != null)
                {
                    // Its DisplayChanged event can fire off the UI thread; the handler marshals
                    // back to the dispatcher.
                    this.m_callToScreenLeftCtrl = new AutoEventAssignerControl("CallToScreenListenerControl", AssignerRegularity.Global, 0);
                    this.m_callToScreenLeftCtrl.DisplayChanged += this.CallToScreenControlDisplayChanged;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "Init: Assigner is null so we can't subscribe to the Call To Screen Left!");
                }
            }

            this.Loaded += this.FrontPanelWindow_Loaded;
            this.Unloaded += this.FrontPanelWindow_Unloaded;
            this.IsVisibleChanged += this.FrontPanelWindow_VisibleChanged;
            this.PreviewKeyDown += this.OnPreviewKeyDown;
            Stylus.SetIsPressAndHoldEnabled(this, false);

            m_profiler = new Timer(DisplayProfilingInformation, null, 0, 0);
        }

        public event EventHandler DisplayChanged;

        public ScreenID ScreenID
        {
            get
            {
                return this.m_screenId;
            }

            protected set
            {
                this.m_screenId = value;
            }
        }

        /// <summary>
        /// Converts screen bounds from device pixels to WPF units by dividing by the DPI scale of
        /// the composition target. It then removes the border and resizing so the window exactly
        /// covers the screen. Example: at 150% scaling M11 is 1.5, so a screen at x=1920 px gives
        /// Left=1280. Before a presentation source exists the scale stays 1, and pixels are used as
        /// they are.
        /// </summary>
        private void DisplayOnScreen(System.Drawing.Rectangle screenBounds)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "DisplayOnScreen {0} Style {1} resize {2}.", this.Title, this.WindowStyle, this.ResizeMode);
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "DisplayOnScreen currently ({0},{1},{2},{3}).", this.Left, this.Top, this.Width, this.Height);

            double pxx = 1;
            double pxy = 1;

            {
                var pres = PresentationSource.FromVisual(this);
                if (pres != null)
                {
                    Matrix pxM = pres.CompositionTarget.TransformToDevice;
                    pxx = pxM.M11;
                    pxy = pxM.M22;
                }
            }

            base.Left = screenBounds.Left / pxx;
            base.Top = screenBounds.Top / pxy;
            base.Width = screenBounds.Width / pxx;
            base.Height = screenBounds.Height / pxy;
            base.WindowStyle = WindowStyle.None;
            base.ResizeMode = ResizeMode.NoResize;
            s_trace.TraceEvent(TraceEventType.Information, 0, "Window '{0}' displayed on {1} at ({2},{3},{4},{5}).", this.Title, this.ScreenID, this.Left, this.Top, this.Width, this.Height);
        }

        /// <summary>
        /// Runs once the native handle exists, so SetScreen here can read the real DPI scale and
        /// the hook sees every later message.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;

            PriroraAssert.Assert(source != null, "Invalid source when creating FrontPanelWindow");
            s_trace.TraceEvent(TraceEventType.Information, 0, "Window '{0}' initialised to {1}.", this.Title, this.ScreenID);

            this.SetScreen(this.ScreenID);
            source.AddHook(this.WndProc);

            if (!this.m_isSecondaryWindow && Options.UsesRawTouchInput)
            {
                // nobody calls dispose on these
                m_multitouch = new RawInputTouch(null);
            }
        }

        /// <summary>
        /// Hook on the window's HwndSource. It counts messages while profiling, intercepts two
        /// messages, and returns zero in every case.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (this.m_isProfiling)
            {
                lock (this.data)
                {
                    if (this.histogram.ContainsKey(msg))
                    {
                        this.histogram[msg]++;
                    }
                    else
                    {
                        this.histogram[msg] = 1;
                    }
                }
            }

            const int WM_WINDOWPOSCHANGING = 0x0046;
            const int WM_DISPLAYCHANGE = 0x007E;

            switch (msg)
            {
                case WM_WINDOWPOSCHANGING:
                    // Position is forced only in full-screen mode or on small displays; otherwise
                    // the window can be moved freely.
                    if (TempestUtils.ProcessUtil.DisplayFullScreen || this.ScreenID.IsSmallDisplay())
                    {
                        // Some windows PopUps have their parent as desktop and so receive WM_WINDOWPOSCHANGING
                        // messages. We ignore theses windows.
                        if (ScreenConfiguration.Instance.HasScreenType(this.ScreenID))
                        {
                            System.Drawing.Rectangle screenBounds = ScreenConfiguration.Instance.GetBoundsForScreenId(this.ScreenID);
                            // For this message lParam points to the proposed WINDOWPOS, which the
                            // helper is given together with the screen bounds.
                            ScreenUtils.EnforceWindowPosition(screenBounds, lParam);
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, "WM_WINDOWPOSCHANGING screen {0} '{1}' enforcing window position to {2})", this.ScreenID, this.Title, screenBounds);
                        }
                    }

                    // Not marked handled, so the default window procedure still processes the
                    // adjusted position.
                    handled = false;
                    break;

                case WM_DISPLAYCHANGE:
                    // Copying the delegate first keeps a handler removed on another thread from
                    // splitting the null check and the call.
                    EventHandler captured = this.DisplayChanged;

                    if (captured != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "WM_DISPLAYCHANGE: display resolution has changed for screen {0}", this.ScreenID);
                        captured.Invoke(this, EventArgs.Empty);
                    }

                    // Marked handled, so later hooks and default handling do not see the message.
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Stores the id first, so ScreenID changes even when nothing is moved; design mode and
        /// ScreenID.None stop there. A known screen is positioned only in full-screen mode or for a
        /// small display. An unknown screen leaves the window where it is and calls the virtual
        /// ScreenNotFound.
        /// </summary>
        protected void SetScreen(ScreenID screenId)
        {
            this.ScreenID = screenId;
            s_trace.TraceEvent(TraceEventType.Information, 0, "Set window '{0}' to screen {1}", this.Title, screenId);

            if (DesignerProperties.GetIsInDesignMode(this) || screenId == ScreenID.None)
            {
                return;
            }

            if (ScreenConfiguration.Instance.HasScreenType(screenId))
            {
                if (TempestUtils.ProcessUtil.DisplayFullScreen || screenId.IsSmallDisplay())
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Positioning window '{0}' to screen {1}", this.Title, screenId);
                    System.Drawing.Rectangle screenBounds = ScreenConfiguration.Instance.GetBoundsForScreenId(screenId);
                    this.DisplayOnScreen(screenBounds);
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to SetScreen {0}. Screen wasn't in the ScreenConfiguration", this.ScreenID);
                this.ScreenNotFound(screenId);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "OnPreviewKeyDown called with {0} {1}", keyEventArgs.Key, keyEventArgs.SystemKey);
            // Only a bare left Alt press, reported as Key.System, is swallowed; other keys and Alt
            // combinations pass through.
            if (keyEventArgs.Key == Key.System && keyEventArgs.SystemKey == Key.LeftAlt)
            {
                keyEventArgs.Handled = true;
            }
        }

        /// <summary>
        /// May be called off the UI thread, in which case it re-posts itself to the dispatcher. It
        /// then moves the window to the screen chosen by GetScreenIdFromCallToScreen.
        /// </summary>
        private void CallToScreenControlDisplayChanged(object sender, ValueEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => this.CallToScreenControlDisplayChanged(sender, e)));
                return;
            }

            var callToScreenLedStatus = e as LedValueEventArgs;
            if (callToScreenLedStatus == null)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "kvmListenerCtrl_DisplayChanged: Invalid call to screen value");
                return;
            }

            // GreenOnRedOff counts as call to screen left; any other LED status counts as not.
            var newScreen = this.GetScreenIdFromCallToScreen(callToScreenLedStatus.LedStatus == LedStatus.GreenOnRedOff);
            s_trace.TraceEvent(TraceEventType.Information, 0, "Window '{0}' got call to screen left {1} to screen {2}.", this.Title, callToScreenLedStatus, newScreen);
            this.SetScreen(newScreen);
        }

        /// <summary>
        /// The base version ignores the flag and keeps the current screen, so SetScreen re-applies
        /// the same position; subclasses override it to switch screens.
        /// </summary>
        protected virtual ScreenID GetScreenIdFromCallToScreen(bool callToScreenLeft)
        {
            return this.ScreenID;
        }

        private void FrontPanelWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Window {0} unloaded.", this.Title);
        }

        private void FrontPanelWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Non-null only if Assigner.TheAssigner existed at construction, which the call below
            // relies on.
            if (this.m_callToScreenLeftCtrl != null)
            {
                Assigner.TheAssigner.AssignByName(this.m_callToScreenLeftCtrl, "Call To Screen Left", AssignerRegularity.Primary, AssignerRegularityHelper.Min(AssignerRegularity.Primary), 0, AssignerFunctionLocation.Front);
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Window {0} loaded.", this.Title);
        }

        private void FrontPanelWindow_VisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Window {0} visibility changed. Was {1}, now {2}.", this.ScreenID, e.OldValue, e.NewValue);
        }

        protected virtual void ScreenRemoved(ScreenID screenId, string screenDeviceId)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Window '{0}' notified Screen {1} removed. DeviceId {2}", this.Title, screenId, screenDeviceId);
        }

        /// <summary>
        /// Logged as an error only on a console and for screens other than PreviewLeft; otherwise
        /// it is logged as information.
        /// </summary>
        protected virtual void ScreenNotFound(ScreenID screenID)
        {
            var isError = true;
            if (screenID == ScreenID.PreviewLeft || !TempestUtils.ProcessUtil.IsOnAConsole)
            {
                isError = false;
            }

            s_trace.TraceEvent(isError ? TraceEventType.Error : TraceEventType.Information, 0, "Screen {0} not detected.", screenID);
        }

        protected virtual void ScreenAdded(ScreenID screenID)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Window '{0}' notified screen {1} added.", this.Title, screenID);
        }

        /// <summary>
        /// Events may arrive on any thread and are re-posted to the dispatcher; events for other
        /// screens are ignored.
        /// </summary>
        private void ScreenConfiguration_OnScreenChanged(ScreenSettings screen, ScreenOperation operation)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new ScreenChangedDelegate(this.ScreenConfiguration_OnScreenChanged), screen, operation);
                return;
            }

            if (screen.Id != this.ScreenID)
            {
                return;
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "FrontPanelWindow::ScreenConfiguration_OnScreenChanged() Screen={0}, Window={1}. operation {2}", screen.Name, this.Title, operation);

            switch (operation)
            {
                case ScreenOperation.Remove:
                    // this window's screen has been removed
                    this.ScreenRemoved(this.ScreenID, screen.DeviceId);

                    // If no configured screen still has this id, the border and resizing come back
                    // so the window can be moved by hand.
                    if (!ScreenConfiguration.Instance.GetScreens().Any(this.DoesScreenExist))
                    {
                        this.WindowStyle = WindowStyle.SingleBorderWindow;
                        this.ResizeMode = ResizeMode.CanResize;
                    }

                    break;

                case ScreenOperation.Add:
                case ScreenOperation.Change:
                    // Add also calls ScreenAdded; both Add and Change re-run SetScreen to pick up
                    // the new bounds.
                    if (operation == ScreenOperation.Add)
                    {
                        this.ScreenAdded(this.ScreenID);
                    }

                    this.SetScreen(this.ScreenID);
                    break;
            }
        }

        /// <summary>
        /// Turning profiling on makes the timer fire at once and then every 1000 ms. Turning it off
        /// makes the timer fire once more at once and then stop, printing whatever was counted so
        /// far.
        /// </summary>
        protected void ToggleProfiling()
        {
            this.m_isProfiling = !this.m_isProfiling;
            int refreshRatem = this.m_isProfiling ? 1000 : 0;
            this.m_profiler.Change(0, refreshRatem);
            Console.WriteLine(string.Format("Toggled to profiling to {0}", this.m_isProfiling));
        }

        /// <summary>
        /// Runs on a timer thread and prints and clears the histogram under the lock, so each dump
        /// covers only the messages since the previous one. Failures are traced, and rethrown only
        /// when unhandled exceptions are set to end the process. The thread's debug name is cleared
        /// either way.
        /// </summary>
        private void DisplayProfilingInformation(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("FrontPanelWindow.DisplayProfilingInformation");
                lock (this.data)
                {
                    foreach (var pair in this.histogram)
                    {
                        Console.WriteLine(string.Format("Message {0} happened {1} times.", pair.Key, pair.Value));
                    }

                    this.histogram.Clear();
                }

                Console.WriteLine("------------------------");
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, string.Format("DisplayProfilingInformation failed with {0}", e));
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Predicate for Any over the configured screens; it matches by id only.
        /// </summary>
        private bool DoesScreenExist(ScreenSettings screenSettings)
        {
            return screenSettings.Id == this.ScreenID;
        }
    }
}
