namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum CueLockMode
    {
        // Members are added by the parts that name them.
        // The cue list details (196): no cue locked, every cue locked.
        Unlocked,
        Locked,
    }
}
