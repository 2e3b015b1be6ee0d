using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible input Ambisonics formats or encoders for <see cref="PRIRORA.NetworkTypes.AmbisonicsTranscoderArgs" />
    /// </summary>
    public enum AmbisonicsTranscoderInputFormat
    {
        /// <summary>
        ///     Channel order: FLU FRD BLD BRU
        /// </summary>
        [Description("Sennheiser AMBEO")] AFormatSennAmbeo = 0,

        /// <summary>
        ///     Channel order: FLU FRD BLD BRU
        /// </summary>
        [Description("A - Type 2")] AFormatSfieldSps200 = 1,

        /// <summary>
        ///     Channel order: WXYZ, FuMa normalised
        /// </summary>
        [Description("B - FuMa")] BFormatFuMa = 2,

        /// <summary>
        ///     Channel order: WYZX, SN3D semi-normalised
        /// </summary>
        [Description("B - AmbiX")] BFormatAmbiX = 3
    }
}
