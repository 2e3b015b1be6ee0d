using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possibilities for Ambisonics ordering.
    /// </summary>
    /// <seealso href="https://en.wikipedia.org/wiki/Ambisonic_data_exchange_formats#Ambisonic_channel_ordering" />
    public enum AmbisonicsComponentOrdering
    {
        /// <summary>
        ///     Furse Malham channel ordering (WYXZ-RSTUV).
        /// </summary>
        [Description("FuMa")] FurseMalham = 0,

        /// <summary>
        ///     Ambisonic channel number ordering (WYZX-RSTUV).
        /// </summary>
        [Description("ACN")] AmbisonicChannelNumber = 1
    }
}
