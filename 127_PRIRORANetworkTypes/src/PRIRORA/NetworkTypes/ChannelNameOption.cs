namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ChannelNameOption
    {
        UserLabel,
        InheritedLabel,
        IoLogicalDevice,
        IoPhysicalDevice,
        PathNumber,
        ChannelNameData,
        // No name option (196's channel name menu skips it).
        Unknown,
    }
}
