/*
 * Main window of the automation menu. It passes a fixed name string and the start sequencer app
 * name to ApplicationViewMainWindow, then loads its XAML.
 */
using PRIRORA.ApplicationViewController.ApplicationIncludes;
using PRIRORA.MainMenuButton;
using System.Windows;
using System.Windows.Controls;

namespace BroadcastAutomationMenu
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class AutomationMenuWindow : ApplicationViewMainWindow
    {
        public AutomationMenuWindow(string appname) : base("BroadcastAutomationMainWindow", appname)
        {
            InitializeComponent();
        }
    }
}
