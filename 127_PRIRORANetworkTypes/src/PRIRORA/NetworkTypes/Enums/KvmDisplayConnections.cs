namespace PRIRORA.NetworkTypes.Enums
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum KvmDisplayConnections
    {
        // Members are added by the parts that name them.
    }
}
