/*
 * Holds one shared trace source for this routing namespace.
 */
using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    public static class Tracing
    {
        public static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DraneNo.IODevice.Routing");
    }
}
