/*
 * Code-behind for a WPF user control whose four click handlers each launch an external Windows
 * program: a command prompt, Explorer, PuTTY or Control Panel. Each handler first logs the request
 * at information level through one shared static trace source. It then starts the process inside a
 * try block, so a failed launch is logged as an error instead of reaching the UI. Only the PuTTY
 * handler chooses between two paths, based on whether the platform reports Windows Embedded.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Service
{
    /// <summary>
    /// View part for ServiceShortcutsView
    /// </summary>
    public partial class ServiceShortcutsView : UserControl
    {
        /// <summary>
        /// Static, so every instance of the view and all four handlers write through this single
        /// trace source.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new GuiSeverityTraceSource("ServiceShortcutsView", SourceLevels.Information);

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceShortcutsView" /> class.
        /// </summary>
        public ServiceShortcutsView()
        {
            this.InitializeComponent();
        }

        private void CmdButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested command line window.");
            try
            {
                Process.Start("cmd.exe");
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the exception type and stack trace are not
                // recorded.
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }

        private void ExplorerButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested explorer window.");
            try
            {
                Process.Start("explorer.exe");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }

        private void PuTtyButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested PuTTY window.");
            try
            {
                // On Windows Embedded a fixed install path is used; otherwise the path is built
                // from the 32-bit Program Files folder, for example C:\Program Files
                // (x86)\PuTTY\putty.exe on 64-bit Windows.
                if (ProcessUtil.IsRunningOnWindowsEmbedded)
                {
                    Process.Start(@"C:\PRIRORA\putty.exe");
                }
                else
                {
                    Process.Start(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\PuTTY\putty.exe");
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }

        private void ControlPanelButton_OnClick(object sender, RoutedEventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "User requested control panel window.");
            try
            {
                Process.Start("control.exe");
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
            }
        }
    }
}
