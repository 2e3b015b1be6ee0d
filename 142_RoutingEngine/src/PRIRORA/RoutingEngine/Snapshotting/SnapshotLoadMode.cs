namespace PRIRORA.RoutingEngine.Snapshotting
{
    /// <summary>How a snapshot's routes are made again; each mode has one SnapshotLoader.</summary>
    public enum SnapshotLoadMode
    {
        Standard,
    }
}
