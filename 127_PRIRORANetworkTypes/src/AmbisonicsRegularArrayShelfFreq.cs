using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible Centre Frequencies for <see href="https://facebookincubator.github.io/FB360-Spatial-Workstation/Documentation/Fb360Toolbox.pdf">Emigrator's</see>
    ///     <a href="https://developer.facebook.com/docs/audio">ambisonics decoder</a> in-phase mode "regular array shelf".
    /// </summary>
    public enum AmbisonicsRegularArrayShelfFreq
    {
        /// <summary>
        ///     400Hz
        /// </summary>
        [Description("400Hz")] Centre400Hz = 0,

        /// <summary>
        ///     500Hz
        /// </summary>
        [Description("500Hz")] Centre500Hz = 1,

        /// <summary>
        ///     600Hz
        /// </summary>
        [Description("600Hz")] Centre600Hz = 2,

        /// <summary>
        ///     700Hz
        /// </summary>
        [Description("700Hz")] Centre700Hz = 3
    }
}
