/*
 * Holds the code-behind for the sidebar user control and part of the App class, which owns one
 * SetupMenuApp and forwards the WPF Startup event to it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.BroadcastSetupMenu
{
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public partial class SidebarView : UserControl
    {
        public SidebarView()
        {
            InitializeComponent();
        }
    }

    public partial class App
    {
        /// <summary>
        /// Initialised together with App, so it exists before Startup is raised.
        /// </summary>
        private SetupMenuApp SetupMenuApp { get; } =
            new SetupMenuApp();

        // ReSharper disable once UnusedMember.Local
        private void App_OnStartup(object sender, StartupEventArgs args)
        {
            SetupMenuApp.AppStartup(this, sender, args);
        }
    }
}
