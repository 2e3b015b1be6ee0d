namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum PathMainSoloFeedPoint
    {
        Default,
        None,
        Post,
        Pre,
        // No solo feed (192's strip tile clears the solo bus legend).
        Off = None,
    }
}
