namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum TileScreenSaverState
    {
        // Members are added by the parts that name them.
        // The manager takes the least of its sources, so Disabled comes first.
        Disabled,
        On,
    }
}
