namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum LoudnessDisplayMode
    {
        Standard,
        // The loudness meter's (067) display relative to no target.
        Absolute = 1,
    }
}
