namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ServerConnectivityCommand
    {
        // Members are added by the parts that name them.
        RemotelyConnect,
        AutoConnect,
        RemotelyDisconnect,
        // Attach to the remote server's console with a password, and leave it (190 RemoteConnectionsViewModel).
        AttachToConsole,
        Disconnect,
    }
}
