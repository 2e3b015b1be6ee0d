using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     An enumeration of possible <see href="https://facebookincubator.github.io/FB360-Spatial-Workstation/Documentation/Fb360Toolbox.pdf">
    ///         Emigrator's
    ///     </see>
    ///     <a href="https://developer.facebook.com/docs/audio">ambisonics decoding</a> output targets.
    /// </summary>
    /// <seealso cref="AmbisonicsDecoderArgs" />
    public enum AmbisonicsDecoderOutputTarget
    {
        /// <summary>
        ///     Decoding to the speaker layout configured in AmbisonicsDecoderMultiSpeakerFormat.
        /// </summary>
        [Description("Multi-Speaker")] MultiSpeaker = 0,

        /// <summary>
        ///     Decoding to the "virtual speaker" binaural headphone configuration set in AmbisonicsBinauralVirtualSpeakerArray.
        /// </summary>
        [Description("Binaural")] Binaural = 1,

        /// <summary>
        ///     Crosstalk cancelled binaural decoding of 5.0 layout.
        /// </summary>
        [Description("Crosstalk Cancelled")] CrosstalkCancelled = 2
    }
}
