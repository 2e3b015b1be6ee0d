/*
 * Holds fixed display texts. Two of them depend on Options.PluginMatchingTextValueDisplay.
 */
using Options;

namespace PRIRORA.DisplayUtils.DisplayStrings
{
	public static class DisplayStringConstants
	{
		/// <summary>
		/// Read once when the type is first used, so later changes to the option do not alter these
		/// strings.
		/// </summary>
		private static readonly string _freqOffString = Options.Options.PluginMatchingTextValueDisplay ? "OUT" : "Off";
    private static readonly string _infiniteRatioString = Options.Options.PluginMatchingTextValueDisplay ? "INF" : "Infinity";

        public static string FreqOffString
        {
            get { return _freqOffString; }
        }

        public const string GainOffString = "Off";

        public static string InfiniteRatioString
        {
            get { return _infiniteRatioString; }
        }

        public const string InfinityString = "Infinity";
	}
}
