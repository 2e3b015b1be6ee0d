namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum HibernationState
    {
        // Members are added by the parts that name them.
        // In order of depth: an input monitor tests the deepest first, and the manager takes the
        // least of its sources.
        None,
        Partial,
        Full,
    }
}
