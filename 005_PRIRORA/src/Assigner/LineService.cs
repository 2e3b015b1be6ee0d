/*
 * Gives assigner code one shared trace source that reports messages at Warning level and above.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace Assigner
{
    /* Only purpose is to trace */
    internal static class LineService
    {
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("FunctionForwardingAssignerFunction", System.Diagnostics.SourceLevels.Warning);
    }
}
