/*
 * Provides one shared trace source for the tagging views.
 */
using System.Diagnostics;

namespace IONet.Views
{
    class TaggingTrace
    {
        public TaggingTrace()
        {
        }

        /// <summary>
        /// Static readonly, so it is created once and never reassigned.
        /// </summary>
        public static readonly TraceSource valuesDisposed = new PRIRORA.Severity.SeverityTraceSource("IONet.Views.Tagging");
    }
}
