using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Base of services and callback handlers. A keep-alive needs no answer: receiving it is what
    /// keeps the channel open, so it is only traced.
    /// </summary>
    public abstract class KeepAliveService : IKeepAlive
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KeepAliveService");

        public void OneWayKeepAlive(string message)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "OneWayKeepAlive: {0}", message);
        }
    }
}
