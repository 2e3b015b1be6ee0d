/*
 * Code-behind for a side-bar panel whose two section buttons act as an exclusive pair: a click
 * checks one and unchecks the other, and the settings button takes over when the bus-feed button's
 * enabled state changes while it is checked.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ViewModel.ChannelCopy;
using PRIRORA.WpfCustomControls;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    /// <summary>
    /// Interaction logic for PathCopyPanel.xaml
    /// </summary>
    public partial class PathCopyPanel : UserControl
    {
        public PathCopyPanel()
        {
            InitializeComponent();
        }

        private void CopySectionButton_Click(object sender, RoutedEventArgs e)
        {
            // Comparing each button with the sender leaves at most one checked; a sender that is
            // neither button unchecks both.
            PathSettingsCopyButton.Checked = PathSettingsCopyButton.Equals(sender);
            PathBusFeedCopyButton.Checked = PathBusFeedCopyButton.Equals(sender);
        }

        private void BusFeedCopyButton_IsEnabledChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            if (PathBusFeedCopyButton.Checked)
            {
                // Reuses the click logic with the settings button as sender; the null event args
                // are never read there.
                CopySectionButton_Click(PathSettingsCopyButton, null);
            }
        }
    }
}
