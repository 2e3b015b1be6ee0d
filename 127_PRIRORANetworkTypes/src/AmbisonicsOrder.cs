using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     An enumeration of the possible orders <see cref="PRIRORA.NetworkTypes.AmbisonicsEncoderArgs" /> and
    ///     <see cref="PRIRORA.NetworkTypes.AmbisonicsDecoderArgs">ambisonics encoders and decoders</see> can support.
    /// </summary>
    /// <seealso href="https://en.wikipedia.org/wiki/Higher-order_Ambisonics#Number_of_microphones_and_loudspeakers" />
    public enum AmbisonicsOrder
    {
        /// <summary>
        ///     All available 1st order ambisonics components
        /// </summary>
        [Description("1st")] First = 0,

        /// <summary>
        ///     All available 2nd order ambisonics components
        /// </summary>
        [Description("2nd")] Second = 1
    }
}
