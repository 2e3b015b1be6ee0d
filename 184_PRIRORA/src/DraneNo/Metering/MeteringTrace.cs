/*
 * Exposes one shared, read-only trace source named for the metering namespace.
 */
using PRIRORA.Severity;

namespace DraneNo.Metering
{
    internal static class MeteringTrace
    {
        public static readonly SeverityTraceSource Source = new SeverityTraceSource("DraneNo.Metering");
    }
}
