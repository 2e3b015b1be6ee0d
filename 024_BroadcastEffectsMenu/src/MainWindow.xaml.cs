/*
 * Main window of the app: passes a fixed window name and the caller's app name to its base, then
 * loads its XAML.
 */
using PRIRORA.ApplicationViewController.ApplicationIncludes;

namespace BroadcastEffectsMenu
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ApplicationViewMainWindow
    {
        public MainWindow(string appName)
            : base("BroadcastEffectsMainWindow", appName)
        {
            this.InitializeComponent();
        }
    }
}
