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
        // The front panel's server commands (038 ClientToServerConnectivity): connect to a remote server, its
        // "Disconnect" action (which 081 reads as the remote disconnect), the password for it, and back to the local
        // server (FrontPanelConnectivityFunctions names it ConnectToLocalServer).
        LocalSoftware,
        DisconnectLocalServer,
        Connect = RemotelyConnect,
        Refresh = RemotelyDisconnect,
        ServerPassword = AttachToConsole,
        ConnectToLocalServer = LocalSoftware,
    }
}
