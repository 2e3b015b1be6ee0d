namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum CueOutputActionFirePoint
    {
        // Members are added by the parts that name them.
        // An output action fired as the cue's fade overlaps (196's default).
        Overlap,
    }
}
