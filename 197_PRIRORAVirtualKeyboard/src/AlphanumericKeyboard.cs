using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    public partial class AlphanumericKeyboard : KeyboardBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AlphanumericKeyboard" /> class.
        /// </summary>
        public AlphanumericKeyboard()
        {
            // Builds the layout declared in the paired markup; the buttons and handlers exist only
            // after this call.
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Accepting input is signalled through the base class event rather than handled here.
            RaiseInputAcceptedEvent();
        }

        /// <summary>
        /// Handler for case state changes; it does nothing, so case display depends on the buttons
        /// themselves.
        /// </summary>
        internal void OnCaseStateChange(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
