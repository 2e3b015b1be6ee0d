using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.WelveZo.Implementation
{
    public static class Tracing
    {
        /// <summary>
        /// One shared trace source for the whole assembly, named after it.
        /// </summary>
        public static readonly TraceSource TraceSource = new SeverityTraceSource("WelveZo.Implementation");
    }
}
