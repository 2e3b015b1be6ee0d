using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible stereo/binaural image widths created by <see href="https://facebookincubator.github.io/FB360-Spatial-Workstation/Documentation/Fb360Toolbox.pdf">Emigrator's</see>
    ///     <a href="https://developer.facebook.com/docs/audio">ambisonics decoder</a> in <see cref="PRIRORA.NetworkTypes.AmbisonicsDecoderMode">
    ///     AmbisonicsDecoderMode
    ///     In-phase
    /// </see>mode.
    /// </summary>
    public enum AmbisonicsDecoderSpeakerPairWidth
    {
        /// <summary>
        ///     Default operation.
        /// </summary>
        [Description("Normal")] Normal = 0,

        /// <summary>
        ///     Lower L/R sound source coherence.
        /// </summary>
        [Description("Narrow")] Narrow = 1,

        /// <summary>
        ///     Higher L/R sound source coherence.
        /// </summary>
        [Description("Wide")] Wide = 2,
        Degrees90,
    }
}
