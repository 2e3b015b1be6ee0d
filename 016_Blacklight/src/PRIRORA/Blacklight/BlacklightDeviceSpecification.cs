using System.Net.NetworkInformation;
using System.Text;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Blacklight device specification is a set of attributes allowing to uniquely identify a Blacklight device in a redundant Dante network.
    /// </summary>
    public sealed class BlacklightDeviceSpecification
    {
        /// <summary>
        /// The values are stored as given and are not validated; the MAC address may be null.
        /// </summary>
        public BlacklightDeviceSpecification(
            RedundancyRank environmentRedundancyRank,
            int blacklightPortIndex,
            BlacklightDeviceType deviceType,
            PhysicalAddress macAddress)
        {
            EnvironmentRedundancyRank = environmentRedundancyRank;
            BlacklightPortIndex = blacklightPortIndex;
            DeviceType = deviceType;
            MacAddress = macAddress;
        }


        /// <summary>
        /// Redundancy rank of the Dsp Core.
        /// </summary>
        public RedundancyRank EnvironmentRedundancyRank { get; }

        /// <summary>
        /// Common slot index within DSP cards grid.
        /// </summary>
        public int BlacklightPortIndex { get; }

        /// <summary>
        /// The deduced device type.
        /// </summary>
        public BlacklightDeviceType DeviceType { get; }

        /// <summary>
        /// MAC Address (or address).
        /// </summary>
        public PhysicalAddress MacAddress { get; }

        /// <summary>
        /// @inheritdoc
        /// </summary>
        public override string ToString()
        {
            // Output looks like "BlacklightDeviceSpecification [Rank: Main][BL port:
            // 3][type][mac]".
            return new StringBuilder(nameof(BlacklightDeviceSpecification))
                .Append(" [Rank: ").Append(EnvironmentRedundancyRank).Append(']')
                .Append("[BL port: ").Append(BlacklightPortIndex).Append("]")
                .Append("[").Append(DeviceType).Append(']')
                .Append("[").Append(MacAddress).Append(']')
                .ToString();
        }
    }
}
