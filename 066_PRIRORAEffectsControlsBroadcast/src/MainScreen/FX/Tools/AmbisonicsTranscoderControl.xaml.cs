/*
 * Code-behind for a user control that loads its XAML layout and has a single click handler that
 * flips a toggle defined in that layout.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for AmbisonicsTranscoderControl.xaml
    /// </summary>
    public partial class AmbisonicsTranscoderControl : UserControl
    {
        public AmbisonicsTranscoderControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click inverts routingKeyToggle.Checked, so two clicks bring it back to where it
        /// started.
        /// </summary>
        private void OnRoutingKeyButtonClick(object sender, RoutedEventArgs e)
        {
            routingKeyToggle.Checked = !routingKeyToggle.Checked;
        }
    }
}
