namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>
    /// The connection protocol version that a kind of program's server name service reports
    /// (AudioServerConnectivityFunctions); clients connect only to major version 7 (ServerDisplayFilter).
    /// </summary>
    public static class ApplicationClassCode
    {
        public const int SimController = Connectivity.ConnectivityMajorVersion;
    }
}
