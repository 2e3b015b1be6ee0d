namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum MultiBandCompSoloSource
    {
        // Members are added by the parts that name them.
        BYPASS,
        LOW,
        MID,
        HIGH,
    }
}
