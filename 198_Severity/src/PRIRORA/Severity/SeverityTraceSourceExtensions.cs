using System.Diagnostics;

namespace PRIRORA.Severity
{
    /// <summary>Shorthands for tracing through a <see cref="SeverityTraceSource"/>.</summary>
    public static class SeverityTraceSourceExtensions
    {
        /// <summary>TraceEvent at <see cref="TraceEventType.Verbose"/> with event id 0.</summary>
        public static void TraceVerbose(this SeverityTraceSource source, string format, params object[] args)
        {
            source.TraceEvent(TraceEventType.Verbose, 0, format, args);
        }
    }
}
