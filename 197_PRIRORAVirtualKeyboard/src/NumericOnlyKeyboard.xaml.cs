/*
 * Code-behind for a numeric keypad that also offers absolute/relative mode buttons, a plus/minus
 * toggle, a clear key and OK. The absolute and relative buttons act as an exclusive pair: a click
 * sets both Checked flags and passes the chosen mode to the shared KeyboardWindow instance, while
 * SetRealValueMode lets outside code set the buttons without passing anything back. Plus/minus and
 * clear are raised as bubbling routed events, so an ancestor decides what they do to the input. OK
 * raises the base class's input-accepted event.
 */
using PRIRORA.NetworkTypes;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// Interaction logic for NumericOnlyKeyboard.xaml
    /// 
    /// </summary>
    public partial class NumericOnlyKeyboard : KeyboardBase {

        #region Events

        // Declare a routed event for toggling between plus and minus
        public static readonly RoutedEvent TogglePlusMinusEvent = EventManager.RegisterRoutedEvent("TogglePlusMinus",
                                                      RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));

        // Declare a routed event for clearing the input
        public static readonly RoutedEvent ClearInputEvent = EventManager.RegisterRoutedEvent("ClearInput",
                                                       RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CommonKeyboard));
        #endregion // Events

        // ------------------------------------------------------------
        #region Constructors

        public NumericOnlyKeyboard() {
            InitializeComponent();

            // Only absButton is set here and KeyboardWindow is not told, so the starting state
            // matches the Absolute default without a call to the window.
            absButton.Checked = true;
        }

        #endregion //Constructors

        // ------------------------------------------------------------
        #region Public Events
        // Provide CLR accessors for assigning an event handler.
        public event RoutedEventHandler TogglePlusMinus {
            // CLR subscriptions go through AddHandler and RemoveHandler, so they are stored as
            // routed event handlers on this element.
            add { AddHandler(TogglePlusMinusEvent, value); }
            remove { RemoveHandler(TogglePlusMinusEvent, value); }
        }

        private void OnTogglePlusMinus() {
            // The event bubbles from this keyboard, so a handler on this control or any ancestor
            // receives it.
            RaiseEvent(new RoutedEventArgs(TogglePlusMinusEvent));
        }

        public event RoutedEventHandler ClearInput {
            add { AddHandler(ClearInputEvent, value); }
            remove { RemoveHandler(ClearInputEvent, value); }
        }

        private void OnClearInput() {
            RaiseEvent(new RoutedEventArgs(ClearInputEvent));
        }
        #endregion // Public Events

        // ------------------------------------------------------------
        #region Event Handlers
        private void AbsButton_Click(object sender, RoutedEventArgs e) {
            // Both flags are set explicitly so that exactly one button stays checked before the
            // mode goes to the KeyboardWindow instance.
            absButton.Checked = true;
            relButton.Checked = false;
            KeyboardWindow.Instance.SetRealValueMode(RealValueLinkingMode.Absolute);
        }

        private void RelButton_Click(object sender, RoutedEventArgs e)
        {
            absButton.Checked = false;
            relButton.Checked = true;
            KeyboardWindow.Instance.SetRealValueMode(RealValueLinkingMode.Relative);
        }

        private void TogglePlusMinus_Click(object sender, RoutedEventArgs e) {
            OnTogglePlusMinus();
        }

        private void ClearInput_Click(object sender, RoutedEventArgs e)
        {
            OnClearInput();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e) {
            RaiseInputAcceptedEvent();
        }
        #endregion //Event Handlers

        /// <summary>
        /// Updates only the buttons and calls nothing on KeyboardWindow, so the mode can be pushed
        /// in from outside without echoing back; each flag is a plain comparison, so a value other
        /// than the two modes leaves both buttons unchecked.
        /// </summary>
        internal void SetRealValueMode(RealValueLinkingMode iRealValueMode) {
            absButton.Checked = iRealValueMode == RealValueLinkingMode.Absolute;
            relButton.Checked = iRealValueMode == RealValueLinkingMode.Relative;
        }
    }
}
