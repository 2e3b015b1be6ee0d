using PRIRORA.Severity;

namespace Assigner
{
    /// <summary>
    /// The trace source of EnumToReal.
    /// </summary>
    internal static class EnumToRealLogging
    {
        /// <summary>
        /// One trace source, named for this adaptor, is shared by every user of
        /// EnumToRealLogging.Trace.
        /// </summary>
        private static readonly SeverityTraceSource traceEvent = new SeverityTraceSource("EnumToReal");
        public static SeverityTraceSource Trace { get { return traceEvent; } }
    }
}
