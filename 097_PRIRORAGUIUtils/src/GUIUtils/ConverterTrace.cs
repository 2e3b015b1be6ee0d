/*
 * Shared trace source named "Converters", filtered at Error level, through which the converters
 * report failures.
 */
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace GUIUtils
{
	internal static class ConverterTrace
	{
		public static SeverityTraceSource Source = new SeverityTraceSource("Converters", SourceLevels.Error, !ProcessUtil.IsInDesignMode);
	}
}
