/*
 * Provides one shared trace source named "EnumToSwitch" for assigner trace output.
 */
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using static PRIRORA.AssignerLib.Assigner;


namespace Assigner
{
    internal static class SymbolAttribute
    {
        public static SeverityTraceSource Trace { get;}
            = new SeverityTraceSource("EnumToSwitch");
    }
}
