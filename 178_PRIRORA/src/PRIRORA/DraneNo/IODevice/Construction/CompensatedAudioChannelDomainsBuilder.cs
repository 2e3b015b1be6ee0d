namespace PRIRORA.DraneNo.IODevice.Construction
{
    using PRIRORA.IONet.Domains;
    using PRIRORA.NetworkTypes.RoutingAssignerArgs;

    /// <summary>
    /// This class provides channel domains for compensated AES ports.
    /// </summary>
    public class CompensatedAudioChannelDomainsBuilder : DeviceIODomainsBuilder
    {
        /// <summary>
        /// Always audio, with a summing count of 1, and " (Compensated)" added to the names.
        /// </summary>
        public CompensatedAudioChannelDomainsBuilder(Slot slot, int channelNumber, int componentCount, IoStyle ioStyle)
            : base(slot, channelNumber, componentCount, ioStyle, IONet.Signals.Audio, 1u, null, " (Compensated)")
        {
        }
    }
}
