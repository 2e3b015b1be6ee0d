namespace PRIRORA.SetupMenu.Controls.Broadcast.DawControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using ViewModels.Broadcast.DawControl;
    using WpfCustomControls;

    /// <summary>
    /// Interaction logic for DawControlPortToDawSelectionControl.xaml
    /// </summary>
    public partial class DawControlPortToDawSelectionControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DawControlPortToDawSelectionControl"/> class.
        /// </summary>
        public DawControlPortToDawSelectionControl()
        {
            // Must run first, since it wires the XAML button Click events to Button_OnClick.
            this.InitializeComponent();
        }

        /// <summary>
        /// Handles the <see cref="E:System.Windows.Controls.Primitives.ButtonBase.Click" /> event of a button.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Button_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks from any other control type are ignored, so only PriroraButton tags ever
            // reach the view model.
            if (!(sender is PriroraButton senderButton))
            {
                return;
            }

            // The Tag set in XAML is the pressed button's choice and is forwarded unchanged,
            // including null.
            this.PublishQueue(senderButton.Tag);
        }

        /// <summary>
        /// Passes the button tag to the view model as input.
        /// </summary>
        /// <param name="senderButtonTag">The sender button tag.</param>
        private void PublishQueue(object senderButtonTag)
        {
            DawControlPortToDawSelectionViewModel viewModel = this.FindViewModel();
            // If the DataContext is not yet set or has a different type, the click is dropped
            // silently.
            viewModel?.Input(senderButtonTag);
        }

        /// <summary>
        /// Try to find the view model.
        /// </summary>
        /// <returns>
        /// Instance of <see cref="DawControlPortToDawSelectionViewModel"/> else null.
        /// </returns>
        private DawControlPortToDawSelectionViewModel FindViewModel()
        {
            // The "as" cast yields null instead of throwing when the DataContext is missing or of
            // another type.
            return this.DataContext as DawControlPortToDawSelectionViewModel;
        }
    }
}
