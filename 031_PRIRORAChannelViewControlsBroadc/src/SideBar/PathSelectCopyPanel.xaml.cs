/*
 * Code-behind for a panel whose buttons write path select and link modes into a
 * PathListLinkingAndCopyingViewModel data context; clicks do nothing when the data context is
 * another type.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.ChannelCopy;
using PRIRORA.NetworkTypes;
using Enums = PRIRORA.NetworkTypes;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    /// <summary>
    /// Interaction logic for PathSelectCopyPanel.xaml
    /// </summary>
    public partial class PathSelectCopyPanel : UserControl
    {
        public PathSelectCopyPanel()
        {
            InitializeComponent();
        }

        private void SelectionButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PathListLinkingAndCopyingViewModel;
            if (vm != null)
            {
                // Only senders whose Tag holds a PathSelectMode value request a change; others are
                // ignored.
                if (sender is FrameworkElement fe && fe.Tag is Enums.PathSelectMode)
                {
                    vm.SelectMode.RequestSetValue((Enums.PathSelectMode)fe.Tag);
                }
            }
        }

        private void FastSetupButton_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as PathListLinkingAndCopyingViewModel;
            if (vm != null)
            {
                if (sender is global::PRIRORA.WpfCustomControls.PriroraButton priroraButton)
                {
                    // An unchecked button requests FastSetupCopy and sets FastSetupExpanded to
                    // true; a checked one requests SelectAndCopy and sets it to false.
                    var willHide = !priroraButton.Checked;
                    vm.LinkMode.RequestSetValue(willHide ? Enums.PathLinkMode.FastSetupCopy : Enums.PathLinkMode.SelectAndCopy);
                    vm.FastSetupExpanded = willHide;
                }
            }
        }
    }
}
