namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ClientConnectionStatus
    {
        // Members are added by the parts that name them.
        Connected,
        Disconnected,
        Stopped,
        // A remote client's state as the server shows it (038 ServerToClientConnectivity): connected, or not.
        Applying,
        Removing,
        // The one status a connections indicator shows for a set of clients (196's connectivity and
        // tablet status view models): some client good, else some bad, else none connected.
        Good,
        Bad,
        NoConnection,
    }
}
