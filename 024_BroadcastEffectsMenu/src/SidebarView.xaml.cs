using System.Windows.Controls;

namespace BroadcastEffectsMenu
{
    /// <summary>
    /// Interaction logic for SidebarView.xaml
    /// </summary>
    public partial class SidebarView : UserControl
    {
        public SidebarView()
        {
            // Builds the empty UserControl from SidebarView.xaml; removing this leaves the control
            // with no content.
            InitializeComponent();
        }
    }
}
