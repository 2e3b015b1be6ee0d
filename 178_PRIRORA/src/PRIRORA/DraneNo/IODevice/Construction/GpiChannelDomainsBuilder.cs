using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Used to build discreet I/O domains for physical Dante GPI channels.
    /// </summary>
    public class GpiChannelDomainsBuilder : DeviceIODomainsBuilder
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GpiChannelDomainsBuilder" /> class.
        /// </summary>
        /// <param name="slot">The slot on which to build the domain.</param>
        /// <param name="channelNumber">The ordinal number of the channel within the device.</param>
        /// <param name="ioStyle">The <see cref="IoStyle"/> of the domain.</param>
        public GpiChannelDomainsBuilder(Slot slot, int channelNumber, IoStyle ioStyle) :
            base(slot, channelNumber, 1, ioStyle, Signals.Gpi, uint.MaxValue, null, null)
        {
        }
    }
}
