/*
 * Code-behind for a user control whose content comes entirely from XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class RoutedDomainsListView : UserControl
    {
        public RoutedDomainsListView()
        {
            this.InitializeComponent();
        }
    }
}
