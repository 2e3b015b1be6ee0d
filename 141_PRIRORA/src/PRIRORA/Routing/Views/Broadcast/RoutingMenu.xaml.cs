/*
 * A menu whose close button collapses it instead of removing it, and whose preview mouse-down
 * activates the main window before inner elements handle the press.
 */
namespace PRIRORA.Routing.Views.Broadcast
{
    using Routing.ViewModels;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WpfCustomControls;

    public partial class RoutingMenu
    {
        public RoutingMenu()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
        }

        private void RoutingMenu_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.MainWindow.Activate();
        }
    }
}
