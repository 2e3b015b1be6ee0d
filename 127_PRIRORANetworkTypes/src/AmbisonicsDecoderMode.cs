using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible <see href="https://facebookincubator.github.io/FB360-Spatial-Workstation/Documentation/Fb360Toolbox.pdf">Emigrator's</see>
    ///     <a href="https://developer.facebook.com/docs/audio">ambisonics decoder</a> modes.
    /// </summary>
    /// <remarks>
    ///     For more information on dual-band and in-phase ambisonics decoding, see
    ///     <see href="https://facebookincubator.github.io/FB360-Spatial-Workstation/Documentation/WhitePaperAmbisonicDecoders.pdf">
    ///         the associated whitepaper
    ///     </see>.
    /// </remarks>
    /// <seealso cref="PRIRORA.NetworkTypes.AmbisonicsDecoderArgs" />
    public enum AmbisonicsDecoderMode
    {
        /// <summary>
        ///     The preferred standard/legacy mode.
        /// </summary>
        [Description("Dual-Band")] DualBand = 0,

        /// <summary>
        ///     The preferred alternative mode - it's L &amp; R speakers can be less widely spread than other decoders by setting
        ///     AmbisonicsDecoderSpeakerPairWidth.
        /// </summary>
        [Description("In-Phase")] InPhase = 1,
        Mode0NormalOps,
    }
}
