/*
 * Builds a channel that always has exactly two components, passing the caller's signals and
 * summing count, with no name prefix or suffix.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public class PairedDeviceIODomainsBuilder : DeviceIODomainsBuilder
    {
        /// <summary>
        /// The literal 2 fixes the pair; names and addresses follow the base builder's rules.
        /// </summary>
        public PairedDeviceIODomainsBuilder(Slot slot, int channelNumber, RoutingAssignerArgs.IoStyle ioStyle, Signals signals, uint summingCount = 1)
            : base(slot, channelNumber, 2, ioStyle, signals, summingCount)
        {
        }
    }
}
