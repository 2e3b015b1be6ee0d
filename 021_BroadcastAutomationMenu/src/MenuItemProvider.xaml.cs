/*
 * Code-behind for a user control whose constructor only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BroadcastAutomationMenu
{
    /// <summary>
    /// Interaction logic for MenuItemProvider.xaml
    /// </summary>
    public partial class MenuItemProvider : UserControl
    {
        public MenuItemProvider()
        {
            InitializeComponent();
        }
    }
}
