namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ScreenViewMenuRootItem
    {
        // Members are added by the parts that name them. No two names may share a value: the
        // application view controller (003) keys a dictionary on every value of this enum.
        // The two channel views (003 and 157 take both as channel views).
        ChannelView,
        ChannelView2,
        // The menu views the application view controller (003) places on the screens, and the item
        // its screen page menu starts on before any view is picked. The views whose data roots are
        // SkeletonRootViewModels come first: 003 makes a root's id of its value's digits followed by
        // the 18 digits of today's ticks, which overflows a long from the value 9 on.
        Overview,
        Automation,
        Effects,
        Setup,
        Root,
        // The console applications the main menu button (157) offers, in its menu order.
        MeadowlarkTopazApplication,
        BlueRiverApplication,
        RaptorsApplication,
        Raptors128Application,
        USM4Shell,
        // Views 003 offers only while a connection is active.
        AllApplications,
        FirmwareMonitor,
        ProductionTest,
        ArguementViewer,
        // Named by the graphics assigner (092).
        ChannelApp,
        ChannelAppWithU9,
        Graphics,
    }
}
