/*
 * Provides one static trace source for code in this namespace to share for IO management tracing.
 */
using System.Diagnostics;
using System.Windows;
using GUIFramework.Assigner;
using GUIFramework;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.SetupMenu.ViewModels.Broadcast.IOManagement;


namespace SetupMenu.Controls.Broadcast
{
    internal static class IOManagementTrace
    {
        /// <summary>
        /// Created once when the class is first used; the string passed in is the source's name.
        /// </summary>
        public static readonly TraceSource TraceSource = new GuiSeverityTraceSource("SetupMenu.Controls.Broadcast.IOManagement");
    }
}
