/*
 * Implements a modal lock screen that stays up until the user releases three key buttons, then
 * reports a Yes response for the cached display data through ResponseCallback. Touching the
 * background reveals the keys, turns the lock button's drop shadow red and starts a five-second
 * timer that restores the idle look if no key is pressed. Each key press unchecks that key and
 * turns the shadow white. The first press of a round arms a timer that re-checks all keys after
 * five seconds. m_state, m_nextColour and m_nextOpacity are shared by the handlers and timer
 * callbacks, which all run on the window's dispatcher.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;
using Color = System.Windows.Media.Color;

namespace PRIRORA.GUIFramework.ModalDialog
{
    /// <summary>
    /// Interaction logic for SurfaceLockWindow.xaml
    /// </summary>
    public partial class SurfaceLockWindow : DialogWindow, IDialog
    {
        #region Private Fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SurfaceLockWindow");
        /// <summary>
        /// Styles are looked up in application resources once, when the type is first used;
        /// FindResource throws for a missing key, so every key named here must exist before any
        /// instance is created.
        /// </summary>
        private static readonly Style s_smallButtonGridStyle =
            (Style)Application.Current.FindResource("SmallLockWindowButtonGridStyle");
        private static readonly Style s_smallLowerButtonLStyle =
            (Style)Application.Current.FindResource("SmallScreenLKeyButtonStyle");
        private static readonly Style s_smallLowerButtonRStyle =
            (Style)Application.Current.FindResource("SmallScreenRKeyButtonStyle");
        /// <summary>
        /// The top key reuses the same resource as the lower right key, in both the small and large
        /// sets.
        /// </summary>
        private static readonly Style s_smallTopButtonStyle =
            (Style)Application.Current.FindResource("SmallScreenRKeyButtonStyle");

        private static readonly Style s_largeButtonGridStyle =
            (Style)Application.Current.FindResource("MainLockWindowButtonGridStyle");
        private static readonly Style s_largeLowerButtonLStyle =
            (Style)Application.Current.FindResource("LKeyButtonStyle");
        private static readonly Style s_largeLowerButtonRStyle =
            (Style)Application.Current.FindResource("RKeyButtonStyle");
        private static readonly Style s_largeTopButtonStyle =
            (Style)Application.Current.FindResource("RKeyButtonStyle");

        /// <summary>
        /// Milliseconds, used as the duration of each shadow colour or opacity animation.
        /// </summary>
        private const int AnimationTransitionInterval = 500;
        /// <summary>
        /// Seconds, used by both the background timeout and the key auto-reset timer.
        /// </summary>
        private const int PadlocksTimeout = 5;

        private static readonly Color m_blockedColour = Colors.Red;
        private static readonly Color m_unblockedColour = Colors.White;

        private const double DefaultEffectOpacity = 0.5;

        private DisplayData m_displayDataCache;
        /// <summary>
        /// Blocked is idle, Waiting follows a background touch with no key pressed yet, and
        /// Unblocked follows any key press until the keys are reset.
        /// </summary>
        private enum UnblockState { Blocked, Unblocked, Waiting }
        private UnblockState m_state = UnblockState.Blocked;
        /// <summary>
        /// Last colour and opacity sent to the shadow, kept so the next animation starts from them
        /// and unchanged targets are skipped; one pair is shared by whichever element is animated.
        /// </summary>
        private Color m_nextColour;
        private double m_nextOpacity;

        # endregion

        #region Constructors

        /// <summary>Initialises a new instance of the <see cref="SurfaceLockWindow"/> class.</summary>
        /// <param name="displayData">The display data.</param>
        /// <param name="isSmallWindow">Whether it's small.</param>
        /// <param name="noLogoOrButtons">Whether to show no logo or buttons.</param>
        public SurfaceLockWindow(DisplayData displayData, bool isSmallWindow, bool noLogoOrButtons = false)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;

            // Close the dialog if the owner window isn't visible
            if (Owner != null)
            {
                // The handler closes this dialog as soon as the main window becomes hidden, so the
                // lock never lingers ownerless. It is removed when this dialog closes.
                Window owner = Owner;
                owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                // The lambda detaches from the captured local rather than from Owner, so it
                // removes the handler from the same window it was added to.
                Closed += (sender, args) => owner.IsVisibleChanged -= OwnerOnIsVisibleChanged;
            }

            // Must run before any key can be released, because the Yes response reads DataId from
            // the cached data.
            UpdateDialog(displayData);
            if (!noLogoOrButtons)
            {
                // Sets up the shadow that later animations target; when noLogoOrButtons is true
                // this step is skipped and only the menu is collapsed.
                CloseMenu();
                AddIcon(isSmallWindow);
            }
            else
            {
                m_menu.Visibility = Visibility.Collapsed;
            }

        }

        #endregion

        #region Implemented Events

        /// <summary>Events fired when response target sends callback.</summary>
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        #endregion

        #region Implemented IDialog Functions

        /// <summary>Updates the dialog.</summary>
        /// <param name="data">The data.</param>
        public void UpdateDialog(DisplayData data)
        {
            try
            {
                // Only the reference is kept; its DataId is read later, when the last key is
                // released.
                m_displayDataCache = data;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "Update threw: {0}", e);
            }
        }

        /// <summary>Opens the dialog.</summary>
        /// <returns>A bool value.</returns>
        public bool? OpenDialog()
        {
            try
            {
                // Blocks until the window closes, and its result is returned; if it throws, the
                // error is logged and null is returned instead.
                return ShowDialog();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ShowWindow threw: {0}", e);
            }

            return default(bool?);
        }

        /// <summary>Closes the dialog.</summary>
        public void CloseDialog()
        {
            Close();
        }

        /// <summary>Whether it's showing.</summary>
        public bool DialogShowing
        {
            get { return IsVisible; }
        }

        #endregion

        #region Private Methods
        
        private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Closes the lock only when the owner becomes hidden, not when it becomes visible
            // again.
            if (!Owner.IsVisible)
            {
                CloseDialog();
            }
        }

        private void HideServer(DialogResponseData button)
        {
            try
            {
                // Nothing is raised when there are no subscribers, and an exception from a
                // subscriber is logged rather than passed back to the key handler.
                ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(button));
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "OnButtonResponse threw: {0}", e);
            }
        }

        // This is a touch override to enable the keys to be shown.
        private void m_screenBackgroundButton_OnClickOrTouch(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "ScreenBgndButton: got click or touch {0}", e);
            // Only the idle state starts a timeout, so repeated touches while Waiting or Unblocked
            // create no extra timers, though the keys are shown on every touch.
            if (m_state == UnblockState.Blocked)
            {
                m_state = UnblockState.Waiting;
                ColourAndOpacityAnimation(sender, m_blockedColour, 1.0);
                // One-shot timer: ResetBackgroundButton detaches itself and stops the timer on its
                // first tick.
                DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromSeconds(PadlocksTimeout), DispatcherPriority.Normal, ResetBackgroundButton, Dispatcher);
                timer.IsEnabled = true;
            }
            m_right.Visibility = Visibility.Visible;
            m_top.Visibility = Visibility.Visible;
            m_left.Visibility = Visibility.Visible;
        }

        // Three-lock controls combined with button behaviour.  Release a lock when its button is clicked
        private void m_keyButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "KeyButton: got click or touch {0}", e);
            NavigateIcon(sender);
        }

        // Allows a dropshadow to change instantly or with an animation
        private void ColourAndOpacityAnimation(object sender, Color targetColour, double targetOpacity)
        {

            // Example: after CloseMenu the last values are white and 0.5; a background touch
            // animates white to red and 0.5 to 1.0, and a following key press animates red to
            // white but skips opacity because 1.0 is unchanged.
            if (targetColour != m_nextColour)
            {
                var colorAnimation = new ColorAnimation(m_nextColour, targetColour, TimeSpan.FromMilliseconds(AnimationTransitionInterval));
                m_nextColour = targetColour;
                (sender as UIElement).Effect.BeginAnimation(DropShadowEffect.ColorProperty, colorAnimation);
            }

            if (targetOpacity != m_nextOpacity)
            {
                var dblAnimation = new DoubleAnimation(m_nextOpacity, targetOpacity, TimeSpan.FromMilliseconds(AnimationTransitionInterval));
                m_nextOpacity = targetOpacity;
                (sender as UIElement).Effect.BeginAnimation(DropShadowEffect.OpacityProperty, dblAnimation);
            }
        }

        // Handles the button clicks and then sends a response if the set of keys is complete
        private void NavigateIcon(object sender)
        {
            // Checked marks a key that is still locked, so all three being checked means this is
            // the first press of a round; only that press arms the five-second reset.
            if (m_left.Checked && m_right.Checked && m_top.Checked)
            {
                DispatcherTimer autoReset = new DispatcherTimer(TimeSpan.FromSeconds(PadlocksTimeout), DispatcherPriority.Normal, ResetKeyButtons, Dispatcher);
                autoReset.IsEnabled = true;
            }

            ((PriroraButton)sender).Checked = false;
            // Moving out of Waiting makes a pending background timeout leave the shadow alone.
            m_state = UnblockState.Unblocked;
            ColourAndOpacityAnimation(m_lockButton, m_unblockedColour, 1.0);

            // Example: the first press unchecks one key and two remain; the third distinct press
            // leaves none checked and sends Yes. Pressing an already released key changes nothing.
            if (!m_left.Checked && !m_top.Checked && !m_right.Checked)
            {
                HideServer(new DialogResponseData(m_displayDataCache.DataId, ResponseType.Yes, ""));
            }

        }

        private void ResetBackgroundButton(object sender, EventArgs eventArgs)
        {
            try
            {
                // The name set here is cleared in the finally block even if the body throws.
                ThreadManager.AddAndSetDebugName("SurfaceLockWindow.ResetBackgroundButton");
                ((DispatcherTimer)sender).Tick -= ResetBackgroundButton;
                ((DispatcherTimer)sender).Stop();

                // If a key was pressed during the timeout, the state is Unblocked and this tick
                // does nothing.
                if (m_state == UnblockState.Waiting)
                {
                    m_state = UnblockState.Blocked;
                    ColourAndOpacityAnimation(m_lockButton, m_unblockedColour, DefaultEffectOpacity);
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ResetKeyButtons(object sender, EventArgs eventArgs) 
        {
            try
            {
                ThreadManager.AddAndSetDebugName("SurfaceLockWindow.ResetKeyButtons");

                ((DispatcherTimer)sender).Tick -= ResetKeyButtons;
                ((DispatcherTimer)sender).Stop();

                // Re-locks all three keys five seconds after the round's first press, whether or
                // not the response has already been sent, and puts the shadow back to its idle
                // white at half opacity.
                m_left.Checked = true;
                m_top.Checked = true;
                m_right.Checked = true;
                ColourAndOpacityAnimation(m_lockButton, m_unblockedColour, DefaultEffectOpacity);
                m_state = UnblockState.Blocked;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void CloseMenu()
        {
            // Records the starting shadow values so the first animation runs from white at 0.5.
            m_nextColour = m_unblockedColour;
            m_nextOpacity = DefaultEffectOpacity;
            // put a dropshadow on top of it all
            var effect = new DropShadowEffect
            {
                Color = m_nextColour,
                Opacity = m_nextOpacity,
                BlurRadius = 32,
                ShadowDepth = 0
            };
            // The blur is kept and the depth is zero, so the shadow shows as an even glow around
            // the lock button.
            m_lockButton.Effect = effect;
        }

        private void AddIcon(bool isSmallWindow)
        {
            try
            {
                // Chooses the small or large style set; a failure while applying styles is logged
                // and leaves the remaining controls with their existing styles.
                if (isSmallWindow)
                {
                    m_toSideMenu.Style = s_smallButtonGridStyle;
                    m_left.Style = s_smallLowerButtonLStyle;
                    m_right.Style = s_smallLowerButtonRStyle;
                    m_top.Style = s_smallTopButtonStyle;
                }
                else
                {
                    m_toSideMenu.Style = s_largeButtonGridStyle;
                    m_left.Style = s_largeLowerButtonLStyle;
                    m_right.Style = s_largeLowerButtonRStyle;
                    m_top.Style = s_largeTopButtonStyle;

                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "ApplyStyles: could not apply styles to control: {0}", e);
            }
        }

        #endregion
    }
}
