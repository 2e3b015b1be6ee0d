/*
 * Converts sample rates to labels such as "44.1 kHz" and back again. Both directions use one
 * table, and the reverse table is built from it.
 */
using PRIRORA.NetworkTypes;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.DisplayNames
{
    public static class SampleRateDisplayNames
    {
        private static readonly Dictionary<SampleRate, string> _SampleRateNames = new Dictionary<SampleRate, string>
        {
            { SampleRate.None, "n/a" },
            { SampleRate.Rate48KHZ, "48 kHz" },
            { SampleRate.Rate96KHZ, "96 kHz" },
            { SampleRate.Rate32KHZ, "32 kHz" },
            { SampleRate.Rate38_4KHZ, "38.4 kHz" },
            { SampleRate.Rate44_1KHZ, "44.1 kHz" },
            { SampleRate.Rate64KHZ, "64 kHz" },
            { SampleRate.Rate88_2KHZ, "88.2 kHz" },
            { SampleRate.Rate176_4KHZ, "176.4 kHz" },
            { SampleRate.Rate192KHZ, "192 kHz" }
        };

        /// <summary>
        /// The reverse table is built when the type is first used. ToDictionary throws on a
        /// repeated label, so every label in the table must be unique.
        /// </summary>
        private static readonly Dictionary<string, SampleRate> _SampleRatesByDisplayName = _SampleRateNames.ToDictionary(x => x.Value, x => x.Key);
        
        public static string ToDisplayName(this SampleRate sampleRate)
        {
            string result;
            // A rate that is not in the table gives an empty string rather than an exception.
            if (!_SampleRateNames.TryGetValue(sampleRate, out result))
                return string.Empty;

            return result;
        }

        public static SampleRate? ToSampleRate(this string displayName)
        {
            SampleRate result;
            // Matching is exact and case-sensitive, so "48 kHz" is found but "48kHz" returns null.
            // A null name throws from TryGetValue.
            if (!_SampleRatesByDisplayName.TryGetValue(displayName, out result))
                return null;

            return result;
        }
    }
}
