using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{

    /// <summary>
    /// Interaction logic for AnalogueInputsView.xaml
    /// </summary>
    public partial class AnalogueInputsView : UserControl
    {

        public AnalogueInputsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a PriroraButton whose DataContext is an InputViewModel clears the clips; any other
        /// sender or context makes the click do nothing.
        /// </summary>
        private void NetIoInputClearFlags_Click(object sender, RoutedEventArgs e)
        {
            var clickedButton = sender as PriroraButton;
            if (clickedButton != null)
            {
                // The view model is taken from the button rather than this control, so the clear
                // applies to the item that button is bound to.
                var viewModel = clickedButton.DataContext as InputViewModel;
                if (viewModel != null)
                    viewModel.NetIoInputControls.ClearSignalClips();
            }
        }
    }
}
