/*
 * Stores how many dual domain channels a device has and where they start, as two serialized values
 * that cannot change after construction, and formats them for log text.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using PRIRORA.DualDomainRouting;

namespace PRIRORA.DanteHC.Bridge.Config
{
    /// <summary>
    /// Encapsulates information about how dual domain channels for Dante resolve to core view i.e. what Dante channel goes where.
    /// </summary>
    [DataContract]
    public sealed class DualDomainChannelsConfiguration : ISpecifiesDualDomainChannelsConfiguration
    {
        #region Constructors

        /// <summary>
        /// Both values default to 0, so a parameterless call gives zero channels at offset 0.
        /// </summary>
        public DualDomainChannelsConfiguration(ushort channelCount = 0, ushort startingChannelOffset = 0)
        {
            ChannelCount = channelCount;
            StartingChannelOffset = startingChannelOffset;
        }
        #endregion

        /// <summary>
        /// DataContractSerializer fills these through their private setters without running the
        /// constructor.
        /// </summary>
        [DataMember]
        public ushort ChannelCount { get; private set; }
        [DataMember]
        public ushort StartingChannelOffset { get; private set; }

        public override string ToString()
        {
            StringBuilder message = new StringBuilder();
            // For count 8 and offset 16 this gives "Dual domain channels config [count 8][offset
            // 16]", which DeviceConfiguration.ToString embeds.
            message.Append("Dual domain channels config ")
                .Append("[count ").Append(ChannelCount).Append("]")
                .Append("[offset ").Append(StartingChannelOffset).Append("]");
            return message.ToString();
        }
    }
}
