/*
 * Headered content control whose code-behind does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.Routing.Views.Broadcast
{
    public partial class RoutedDomainsTreeView : HeaderedContentControl
    {
        public RoutedDomainsTreeView()
        {
            InitializeComponent();
        }
    }
}
