/*
 * Context-menu button whose code-behind sends the chosen feed to its view model.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel
{
    /// <summary>
    /// Interaction logic for FeedSelectionContextMenu.xaml
    /// </summary>
    public partial class FeedSelectionContextMenu : PriroraContextMenuButton
    {
        public FeedSelectionContextMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the base selection step: the item's Tag goes unchanged to Send on the
        /// DataContext, which must be a RouteFeedListViewModel.
        /// </summary>
        protected override void SelectValueFromMenuItem(MenuItem menuItem)
        {
            (DataContext as RouteFeedListViewModel).Send(menuItem.Tag);
        }
    }
}
