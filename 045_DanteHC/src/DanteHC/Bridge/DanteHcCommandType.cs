using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    /// <summary>
    /// Represents the commands that operate on Dante HC devices
    /// </summary>
    internal enum DanteHcCommandType
    {
        /// <summary>
        /// View Dante HC configurations
        /// </summary>
        View,
        /// <summary>
        /// Set the configurations of Dante HC devices
        /// </summary>
        Set
    }
}
