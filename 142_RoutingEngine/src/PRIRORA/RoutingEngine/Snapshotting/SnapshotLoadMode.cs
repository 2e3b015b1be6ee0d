namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>How a snapshot's routes are made again; each mode has one SnapshotLoader.</summary>
    public enum SnapshotLoadMode
    {
        Standard,
        // The audio server's (020) loaders: the first load at start-up, a load replacing the routes it finds, and a load
        // forced for all the snapshot's data. Numbered clear of the value above.
        InitialLoad = 10,
        FullReplace = 11,
        ForceAll = 12,
    }
}
