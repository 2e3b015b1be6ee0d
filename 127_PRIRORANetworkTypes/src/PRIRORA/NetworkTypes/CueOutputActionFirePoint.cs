namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum CueOutputActionFirePoint
    {
        // Members are added by the parts that name them.
        // An output action fired as the cue's fade overlaps (196's default).
        Overlap,
        // No fire point: 014's OutputActionsView starts a fire-point menu pick from it and applies nothing while it
        // stays None.
        None,
    }
}
