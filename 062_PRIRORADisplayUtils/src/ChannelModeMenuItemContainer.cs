/*
 * Wraps a ChannelModes value as an EffectMenuItemContainer; the private setter fixes the mode at
 * construction.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{
    public class ChannelModeMenuItemContainer : EffectMenuItemContainer
    {
        public ChannelModeMenuItemContainer(ChannelModes mode)
        {
            Mode = mode;
        }

        public ChannelModes Mode { get; private set; }
    }
}
