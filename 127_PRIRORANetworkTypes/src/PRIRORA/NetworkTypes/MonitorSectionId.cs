namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum MonitorSectionId
    {
        // Members are added by the parts that name them.
        // The main screen's monitor groups (026): the main monitor section and the PFL section, in that order; the
        // front panel's Monitor 1 and Monitor 2 switches select them (088).
        MainSection,
        PflSection,
    }
}
