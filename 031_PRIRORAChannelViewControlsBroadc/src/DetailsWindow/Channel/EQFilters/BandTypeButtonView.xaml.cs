/*
 * A PriroraButton that opens its ContextMenu to the left whenever it is clicked, through
 * OpenContextMenu.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    public partial class BandTypeButtonView : PriroraButton
    {
        #region Constructor:
        public BandTypeButtonView()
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
            // Unlike the reset button, placement and IsOpen are set on every click, even if the
            // menu is already open.
            ContextMenu.Placement = PlacementMode.Left;
            ContextMenu.IsOpen = true;
        }
        #endregion
    }
}
