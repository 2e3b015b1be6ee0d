using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible <see href="https://en.wikipedia.org/wiki/Ambisonic_data_exchange_formats#Ambisonic_channel_normalization_and_weighting">normalisations </see>
    ///     for Ambisonics.
    /// </summary>
    public enum AmbisonicsNormalisation
    {
        /// <summary>
        ///     Furse Malham normalisation.
        /// </summary>
        [Description("FuMa")] FurseMalham = 0,

        /// <summary>
        ///     Normalised 3D (N3D) normalisation.
        /// </summary>
        [Description("N3D")] Normalised3D = 1,

        /// <summary>
        ///     Semi-Normalised 3D (SN3D) normalisation
        /// </summary>
        [Description("SN3D")] SemiNormalised3D = 2
    }
}
