namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum NoteValue
    {
        // Members are added by the parts that name them.
        Whole,
        Half,
        Quarter,
        Eighth,
        Sixteenth,
        Dotted,
        Triplet,
    }
}
