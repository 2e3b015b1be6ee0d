/*
 * Holds a single static trace source for converters, created at Error level with a flag that is
 * false in design mode.
 */
namespace GUIUtils
{
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib.Platform;
    using System.Diagnostics;

    internal static class ConverterTrace
    {
        /// <summary>Trace source for converters.</summary>
        public static SeverityTraceSource TraceSource = new SeverityTraceSource("Converters", SourceLevels.Error, !ProcessUtil.IsInDesignMode);
    }
}
