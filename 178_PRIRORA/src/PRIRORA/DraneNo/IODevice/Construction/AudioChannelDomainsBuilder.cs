/*
 * Specialises the device IO builder for audio channels: audio signals, a summing count of one, and
 * the bare channel number as the name.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public class AudioChannelDomainsBuilder : DeviceIODomainsBuilder
    {
        /// <summary>
        /// The component count is passed through unchanged, so a mono or multi-component audio
        /// channel is chosen by the caller.
        /// </summary>
        public AudioChannelDomainsBuilder(Slot slot, int channelNumber, int componentCount, RoutingAssignerArgs.IoStyle ioStyle)
            : base(slot, channelNumber, componentCount, ioStyle, Signals.Audio, 1u, null, null)
        {
        }
    }
}
