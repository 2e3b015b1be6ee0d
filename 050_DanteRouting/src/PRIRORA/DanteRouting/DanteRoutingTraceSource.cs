/*
 * Shared trace source for Dante routing that passes only Warning and more severe events.
 */
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.DanteRouting
{
    public static class DanteRoutingTraceSource
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("DanteRouting.DanteSignalRouter", SourceLevels.Warning);
    }
}
