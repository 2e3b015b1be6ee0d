namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ServerDiscoveryStatus
    {
        // Members are added by the parts that name them.
        // A server no longer advertised, or one found (038 ConnectivityDiscovery).
        Undiscovered,
        Discovered,
    }
}
