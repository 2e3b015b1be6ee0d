using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>The kinds of server a client program connects to for its audio and its meter data.</summary>
    public static class ConnectionUtilities
    {
        public static NetworkComponentType MyAudioServerType() => NetworkComponentType.AudioServer;

        public static NetworkComponentType MyMeterDataManagerType() => NetworkComponentType.MeterDataManagerService;
    }
}
