namespace PRIRORA.NetworkTypes
{
    /// <summary>Carried in the messages between processes; declared here because part 127 names it.</summary>
    public enum ServerConnectionStatus
    {
        Disconnected,
        ConnectedNegotiating,
        ConnectedRequiresPassword,
        ConnectedSuccessfully,
        RejectedConnection,
        Full,
        IncompatibleVersions,
        DoesNotRecogniseUs,
        InvalidOrError,
        // A server that is only known, to which the panel offers no connect (038 ClientToServerConnectivity).
        KnownOnly,
        // The names ConnectivityDiscovery and ServerDisplayFilter (038) give the same states: discovered and
        // compatible; incompatible; the other end does not know us (yet); a password needed; a valid password,
        // waiting for the key; authenticated.
        AwaitingDisucssion = Disconnected,
        VersionMismatch = IncompatibleVersions,
        NotFound = DoesNotRecogniseUs,
        ConnectedButHasNotProcessedOurConnection = DoesNotRecogniseUs,
        NotAuthenticated = ConnectedRequiresPassword,
        AuthenticationRequired = ConnectedRequiresPassword,
        LocalAuthenticating = ConnectedNegotiating,
        LocalAuthenticated = ConnectedSuccessfully,
    }
}
