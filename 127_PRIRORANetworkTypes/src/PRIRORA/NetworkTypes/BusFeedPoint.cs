namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum BusFeedPoint
    {
        // Members are added by the parts that name them.
        // Where a bus takes its feed from a path (190 feed point view models): no point, the fader, or chosen
        // automatically (the point in effect then travels with the value).
        None,
        Fader,
        Automatic,
        Auto = Automatic,
    }
}
