/*
 * Provides one static trace source, created under the name GpiIO, for shared use.
 */
namespace GpiIO
{
    using PRIRORA.Severity;

    internal static class Tracing
    {
        public static readonly SeverityTraceSource Source = new SeverityTraceSource("GpiIO");
    }
}
