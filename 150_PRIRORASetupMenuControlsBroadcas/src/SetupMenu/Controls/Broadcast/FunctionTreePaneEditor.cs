/*
 * Exposes one shared, read-only TraceSource, built once on first use of the class.
 */
using System.Diagnostics;
using PRIRORA.GUIUtils.HelperClasses;

namespace SetupMenu.Controls.Broadcast
{
    static internal class FunctionTreePaneEditor
    {
        public static readonly TraceSource valuesDisposed = new GuiSeverityTraceSource("SetupMenu.Controls.Broadcast.IOManagement");
    }
}
