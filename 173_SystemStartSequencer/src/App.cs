using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using PRIRORA.Severity;

namespace SystemStartSequencer
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : System.Windows.Application
    {
        // reference to avoid GC
        private readonly System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon();

        private readonly System.Windows.Forms.ContextMenuStrip contextMenuStrip = new System.Windows.Forms.ContextMenuStrip((IContainer)new Container());

        private readonly ToolStripMenuItem exitMenuItem = new ToolStripMenuItem();

        private readonly LineConverter splashScreenApp = new LineConverter();

        #region Properties

        private LineConverter SplashScreenSolsaApp => splashScreenApp;

        public System.Windows.Forms.NotifyIcon ToggleDeployment
        {
            get
            {
                return notifyIcon;
            }
        }

        #endregion

        private void App_OnStartup(object sender, System.Windows.StartupEventArgs args)
        {
            notifyIcon.ContextMenuStrip = contextMenuStrip;
            notifyIcon.Icon = AssemblyTree.PRIRORA_Icon;
            notifyIcon.Text = "System Startup Sequencer";
            notifyIcon.Visible = true;

            contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[1] { exitMenuItem });
            contextMenuStrip.Name = "m_ContextMenuStrip";
            contextMenuStrip.Size = new System.Drawing.Size(93, 26);
            exitMenuItem.Name = "toolStripMenuItem1";
            exitMenuItem.Size = new System.Drawing.Size(92, 22);
            exitMenuItem.Text = "Exit";
            exitMenuItem.Click += SplashScreenSolsaApp.UpdateMethod;

            SplashScreenSolsaApp.TestIcon(args);
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            // Otherwise the icon will stay until the mouse hovers it.
            notifyIcon.Visible = false;
            notifyIcon.Dispose();
        }

        [System.Diagnostics.DebuggerNonUserCode, System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void ViewDockingPane()
        {
            this.Startup += new System.Windows.StartupEventHandler(this.App_OnStartup);
            this.Exit += new System.Windows.ExitEventHandler(this.App_OnExit);
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var app = new App();
            app.ViewDockingPane();
            app.Run();
        }
    }
}
