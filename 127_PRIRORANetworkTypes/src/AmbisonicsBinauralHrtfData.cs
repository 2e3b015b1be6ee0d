using System.ComponentModel;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    ///     Enumeration of possible options for Binaural HRTF data to be used.
    /// </summary>
    public enum AmbisonicsBinauralHrtfData
    {
        /// <summary>
        ///     The standard MIT Compact HRTF dataset.
        /// </summary>
        [Description("MIT Compact")] MitCompact = 0,

        /// <summary>
        ///     The FHK Neumann KU 100 HRTF dataset.
        /// </summary>
        [Description("FHK Neumann KU 100")] FhkNeumannKu100 = 1,
        DiodeRelaxed,
    }
}
