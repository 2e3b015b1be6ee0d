using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIUtils.HelperClasses
{
    /// <summary>
    /// The trace source of a screen's classes: like the converters' source, its output is switched
    /// off while running inside a designer.
    /// </summary>
    public class GuiSeverityTraceSource : SeverityTraceSource
    {
        public GuiSeverityTraceSource(string name, SourceLevels defaultLevel = SourceLevels.Warning)
            : base(name, defaultLevel, !ProcessUtil.IsInDesignMode)
        {
        }
    }
}
