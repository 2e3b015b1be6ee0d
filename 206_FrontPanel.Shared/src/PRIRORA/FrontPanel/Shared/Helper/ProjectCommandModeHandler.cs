using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.FrontPanel.Shared.Helper
{
    /// <summary>Logs the project client's command mode changes (the project's load, save and clear commands).</summary>
    public static class ProjectCommandModeHandler
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(nameof(ProjectCommandModeHandler));

        public static void OnCommandModeChanged(object sender, CommandModeChangedEventArgs e)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Project command mode changed from " + e.OldMode + " to " + e.NewMode);
        }
    }
}
