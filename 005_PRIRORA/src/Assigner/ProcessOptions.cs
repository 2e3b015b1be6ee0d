using PRIRORA.Severity;

namespace Assigner
{
    /// <summary>
    /// The options of this process.
    /// </summary>
    internal static class ProcessOptions
    {
        /// <summary>
        /// One trace source, named for this adaptor, is shared by every user of
        /// ProcessOptions.Trace.
        /// </summary>
        private static readonly SeverityTraceSource traceEvent = new SeverityTraceSource("EnumToReal");
        public static SeverityTraceSource Trace { get { return traceEvent; } }
    }
}
