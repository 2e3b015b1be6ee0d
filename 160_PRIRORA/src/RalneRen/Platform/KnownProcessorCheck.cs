/*
 * Rebuilds all HardwareInformation data, then reports whether the gathered processor name exactly
 * equals one fixed expected string.
 */
namespace RalneRen.Platform
{
	internal static class KnownProcessorCheck
	{
		public static readonly string ExpectedProcessorName = "Intel(R) Core(TM) i7-4790S CPU @ 3.20GHz";

		public static bool IsExpectedProcessor()
		{
			PRIRORA.RalneRen.Platform.HardwareInformation.BuildData();
			return PRIRORA.RalneRen.Platform.HardwareInformation.ProcessorName.Value == ExpectedProcessorName;
		}
	}
}
