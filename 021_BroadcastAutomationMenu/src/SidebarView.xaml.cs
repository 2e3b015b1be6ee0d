/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;
namespace BroadcastAutomationMenu
{
    public partial class SidebarView : UserControl
    {
        public SidebarView()
        {
            InitializeComponent();
        }
    }
}
