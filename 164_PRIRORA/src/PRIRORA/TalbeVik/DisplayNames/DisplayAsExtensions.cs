using PRIRORA.NetworkTypes;

namespace PRIRORA.TalbeVik.DisplayNames
{
    public static class DisplayAsExtensions
    {
        /// <summary>
        /// Returns the unit suffix for a display type, or an empty string for any type not listed.
        /// Only mS_toms looks at displayUnits.
        /// </summary>
        public static string GetDefaultUnits(this DisplayAs displayAs, DisplayUnits displayUnits = DisplayUnits.Native)
        {
            switch (displayAs)
            {
                case DisplayAs.dB:
                case DisplayAs.dB_shortened:
                case DisplayAs.dB_legacy2dp:
                    return "dB";
                case DisplayAs.dBu:
                    return "dBu";
                case DisplayAs.dBSPL:
                    return "dBSPL";
                case DisplayAs.dBFS:
                    return "dBFS";
                case DisplayAs.Hz:
                    return "Hz";
                case DisplayAs.mS_toms:
                    // The default of Native, and any unit not listed here, falls through to "ms".
                    switch (displayUnits)
                    {
                        case DisplayUnits.minutes:
                            return "min";
                        case DisplayUnits.seconds:
                            return "s";
                        case DisplayUnits.Hz:
                            return "Hz";
                        case DisplayUnits.BPM:
                            return "BPM";
                        default:
                            return "ms";
                    }
                case DisplayAs.PC:
                    return "%";
                // mS means metres per second here, unlike mS_toms, which is in milliseconds.
                case DisplayAs.mS:
                    return "m/s";
                case DisplayAs.X:
                case DisplayAs.Percent_Linear:
                case DisplayAs.ModulationDepth:
                case DisplayAs.Mix1Mix2:
                    return "%";
                case DisplayAs.Percent_SepticLog:
                    return "%";
                case DisplayAs.mVPa:
                    return "mV/Pa";
                case DisplayAs.Stones:
                    return "stn";
                case DisplayAs.BPM:
                    return "BPM";
                case DisplayAs.m:
                    return "m";
                case DisplayAs.d:
                case DisplayAs.d_0to360:
                    return "°";
                case DisplayAs.ToneShotGainCompRatio:
                    // This is appended after the number, so a value of 4 reads "4:1".
                    return ":1";
                default:
                    return string.Empty;
            }
        }
    }
}
