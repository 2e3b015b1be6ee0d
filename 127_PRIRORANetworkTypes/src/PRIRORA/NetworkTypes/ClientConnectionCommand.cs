namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ClientConnectionCommand
    {
        // Members are added by the parts that name them.
            // Let a remote client into a slot, or disconnect it (038 ServerToClientConnectivity).
        Connect,
        Disconnect,
    }
}
