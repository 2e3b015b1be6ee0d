using System;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight.GenericControl
{
    /// <summary>
    /// The rest of the port mode helper: the modes the port mode functions take, and the physical
    /// mode (Blacklight or XLighting) that each Blacklight port mode belongs to.
    /// </summary>
    public static partial class BlacklightPortModeHelper
    {
        /// <summary>
        /// Every port mode but NoBlacklight, which is no mode.
        /// </summary>
        public static BlacklightPortMode[] ValidConfiguredBlacklightPortModes()
        {
            return Enum.GetValues(typeof(BlacklightPortMode)).Cast<BlacklightPortMode>()
                .Where(mode => mode != BlacklightPortMode.NoBlacklight).ToArray();
        }

        /// <summary>
        /// The configured modes, and NoBlacklight for no pending request.
        /// </summary>
        public static BlacklightPortMode[] ValidRequestedBlacklightPortModes()
        {
            return new[] { BlacklightPortMode.NoBlacklight }.Concat(ValidConfiguredBlacklightPortModes()).ToArray();
        }

        /// <summary>
        /// True for the modes of a port whose physical mode is XLighting.
        /// </summary>
        public static bool IsPhysicalXLightMode(this BlacklightPortMode mode)
        {
            return mode == BlacklightPortMode.XLightStandardSpeed;
        }

        /// <summary>
        /// True for the modes of a port whose physical mode is Blacklight: any mode but NoBlacklight
        /// and the XLight modes.
        /// </summary>
        public static bool IsPhysicalBlacklightMode(this BlacklightPortMode mode)
        {
            return mode != BlacklightPortMode.NoBlacklight && !mode.IsPhysicalXLightMode();
        }
    }
}
