/*
 * Maps an assigner control location to an effects container host. The effects settings window maps
 * to EffectsRack, any channel-view location maps to ChannelDetailsInsert, and everything else maps
 * to Invalid.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels
{
    public static class EffectsContainerHostsExtensions
    {
        public static EffectsContainerHosts EffectsContainerHost(this AssignerControlLocation assignerControlLocation)
        {
            EffectsContainerHosts host;

            // This is checked first, so the settings window maps to EffectsRack even if it also
            // counts as a channel-view location.
            if (assignerControlLocation == AssignerControlLocation.EffectsSettingsWindow)
            {
                host = EffectsContainerHosts.EffectsRack;
            }
            else if (assignerControlLocation.IsAChannelViewLocation() == true)
            {
                host = EffectsContainerHosts.ChannelDetailsInsert;
            }
            else
            {
                host = EffectsContainerHosts.Invalid;
            }

            return host;
        }
    }
}
