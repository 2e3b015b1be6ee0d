namespace PRIRORA.NetworkTypes.TabletBridge
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum TabletConnectionCommand
    {
        // Members are added by the parts that name them.
        // Asks for a connection to a tablet controller (196's tablet connections menu).
        RequestConnection,
        // The aux menu (196): assign the chosen route, or assign nothing (a group header).
        AssignRoute,
        NoConnectionAssignment,
    }
}
