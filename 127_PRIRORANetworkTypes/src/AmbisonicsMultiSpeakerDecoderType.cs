using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     The type of Ambisonics decoder to be used to decode to speaker arrays or binaurally.
    /// </summary>
    public enum AmbisonicsMultiSpeakerDecoderType
    {
        /// <summary>
        ///     Emigrator decoder algorithm
        /// </summary>
        [Description("Emigrator")] Emigrator = 0,

        /// <summary>
        ///     Decopro decoder algorithm
        /// </summary>
        [Description("Decopro")] Decopro = 1,

        /// <summary>
        ///     Wigware decoder algorithm.
        /// </summary>
        [Description("Wigware")] Wigware = 2,
        Panner,
    }
}
