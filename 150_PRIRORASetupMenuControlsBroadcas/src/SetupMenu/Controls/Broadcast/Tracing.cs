using System.Diagnostics;

namespace SetupMenu.Controls.Broadcast
{
    /// <summary>
    /// The setup menu controls' trace source, which their views (the IO management lists, the console configuration
    /// side bar) trace their errors to: the one named "SetupMenu.Controls.Broadcast.IOManagement" that
    /// <see cref="IOManagementTrace"/> holds.
    /// </summary>
    internal static class Tracing
    {
        public static readonly TraceSource Source = IOManagementTrace.TraceSource;
    }
}
