namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum BassManagementFilterOrder
    {
        // Members are added by the parts that name them.
        Butt12,
        LR24,
    }
}
