/*
 * A PriroraButton whose click opens its ContextMenu placed to the left of the button. Button_Click
 * hands off to OpenContextMenu, which does nothing if the menu is already showing.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    /// <summary>
    /// Interaction logic for BandResetButtonView.xaml
    /// </summary>
    public partial class BandResetButtonView : PriroraButton
    {
        #region Contructor:
        public BandResetButtonView()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers:
        private void Button_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            OpenContextMenu();
        }
        #endregion

        #region Private Methods:
        private void OpenContextMenu()
        {
            // Guarding on IsOpen means a click while the menu is open neither repositions nor
            // reopens it.
            if (!this.ContextMenu.IsOpen)
            {
                this.ContextMenu.Placement = PlacementMode.Left;
                this.ContextMenu.IsOpen = true;
            }
        }
        #endregion
    }
}
