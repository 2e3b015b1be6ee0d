namespace PRIRORA.VirtualKeyboard
{
    using System.Windows;
    using System.Windows.Controls;

    using PRIRORA.WpfCustomControls;

    /// <summary>
    ///  A keyboard containing mostly special characters
    /// </summary>
    public partial class SpecialKeyboard: KeyboardBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SpecialKeyboard"/> class.
        /// </summary>
        public SpecialKeyboard()
        {
            // Builds the keys declared in the XAML markup.
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the Click event of the OkButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Accepting input goes through the base class event, so listeners treat this layout
            // like any other keyboard.
            this.RaiseInputAcceptedEvent();
        }
    }
}
