using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using PRIRORA.TalbeVik;
using PRIRORA.SystemStartSequencerService;

namespace SystemStartSequencer
{
    public class PaneScope : System.Windows.Application
    {
        private readonly NotifyIcon m_NotifyIcon = new NotifyIcon();
        private readonly ContextMenuStrip m_ContextMenuStrip = new ContextMenuStrip(new Container());
        private readonly ToolStripMenuItem m_ExitMenuItem = new ToolStripMenuItem();
        private readonly TemplateTree m_SplashScreenApp = new TemplateTree();

        public PaneScope()
        {
        
        }

        private TemplateTree SplashScreenSolsaApp => m_SplashScreenApp;

        public NotifyIcon GenerateClient => m_NotifyIcon;

        private void App_OnStartup(object sender, StartupEventArgs args)
        {
            m_NotifyIcon.ContextMenuStrip = m_ContextMenuStrip;
            m_NotifyIcon.Icon = MenuSerializer.PRIRORA_Icon;
            m_NotifyIcon.Text = "System Startup Sequencer";
            m_NotifyIcon.Visible = true;
            m_ContextMenuStrip.Items.AddRange(new ToolStripItem[]{m_ExitMenuItem});
            m_ContextMenuStrip.Name = "m_ContextMenuStrip";
            m_ContextMenuStrip.Size = new System.Drawing.Size(93, 26);
            m_ExitMenuItem.Name = "toolStripMenuItem1";
            m_ExitMenuItem.Size = new System.Drawing.Size(92, 22);
            m_ExitMenuItem.Text = "Exit";
            m_ExitMenuItem.Click += new EventHandler(SplashScreenSolsaApp.NavigateQueue);

            SplashScreenSolsaApp.CloneReference(args);
        }

        private void App_OnExit(object sender, ExitEventArgs e)
        {
            m_NotifyIcon.Visible = false;
            m_NotifyIcon.Dispose();
        }

        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public void PublishDialog()
        {
            Startup += new StartupEventHandler(App_OnStartup);
            Exit += new ExitEventHandler(App_OnExit);
        }

        [STAThread]
        [DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public static void SaveLine()
        {
            PaneScope app = new PaneScope();
            app.PublishDialog();
            app.Run();
        }
    }
}
