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
        // 196's console configuration view models (numbered clear of the alias above).
        UNDEFINED = 100,
        Invalid = 101,
        Input = 102,
        Effect1 = 103,
        PRE_FADER = 104,
        POST_FADER = 105,
        AFTER_MASTER_FADER = 106,
    }
}
