/*
 * Provides one shared trace source, named "EnumToReal", which is created once when the class is
 * first used.
 */
using PRIRORA.AssignerLib;             // For AssignerFunction, etc
using PRIRORA.Severity;                // For Severity-based trace statements

using static PRIRORA.AssignerLib.Assigner;
using StoredData = System.Text.StringBuilder;

namespace Assigner
{
    internal static class StreamEventArgs
    {
        public static SeverityTraceSource Trace { get; }
            = new SeverityTraceSource("EnumToReal");
    }
}
