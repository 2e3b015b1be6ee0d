namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum AutomationMode
    {
        // Members are added by the parts that name them.
        // The automation modes the shared view models' automation menus (196) offer.
        None,
        Read,
        Write,
        Touch,
        Latch,
        Trim,
        ToClose,
        Enabled,
        FollowPlugin,
        SnapReadback,
    }
}
