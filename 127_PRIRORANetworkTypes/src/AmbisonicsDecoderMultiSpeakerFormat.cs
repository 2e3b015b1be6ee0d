using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of Decoder Emigrator's supported multi-speaker output setups.
    /// </summary>
    public enum AmbisonicsDecoderMultiSpeakerFormat
    {
        /// <summary>
        ///     4.0 channels - FL FR RL RR
        /// </summary>
        [Description("4.0")] Standard40 = 0,

        /// <summary>
        ///     4.0.4 channels.
        /// </summary>
        [Description("4.0.4")] Standard404 = 1,

        /// <summary>
        ///     5.1 channels.
        /// </summary>
        [Description("5.1")] Standard51 = 2,

        /// <summary>
        ///     5.1.2 channels.
        /// </summary>
        [Description("5.1.2")] Standard512 = 3,

        /// <summary>
        ///     5.1.4 channels.
        /// </summary>
        [Description("5.1.4")] Standard514 = 4,

        /// <summary>
        ///     7.1 channels.
        /// </summary>
        [Description("7.1")] Standard71 = 5,

        /// <summary>
        ///     7.1.2 channels.
        /// </summary>
        [Description("7.1.2")] Standard712 = 6,

        /// <summary>
        ///     7.1.4 channels.
        /// </summary>
        [Description("7.1.4")] Standard714 = 7,
        Cube8SpeakerCentred,
    }
}
