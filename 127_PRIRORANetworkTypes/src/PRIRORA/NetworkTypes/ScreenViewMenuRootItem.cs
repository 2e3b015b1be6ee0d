namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ScreenViewMenuRootItem
    {
        // Members are added by the parts that name them.
        // The two channel views (003 and 157 take both as channel views).
        ChannelView,
        ChannelView2,
        // The console applications the main menu button (157) offers, in its menu order.
        MeadowlarkTopazApplication,
        BlueRiverApplication,
        RaptorsApplication,
        Raptors128Application,
        USM4Shell,
    }
}
