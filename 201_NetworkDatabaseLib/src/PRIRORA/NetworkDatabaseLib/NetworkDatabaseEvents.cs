using System;

namespace PRIRORA.NetworkDatabaseLib
{
    public enum DiscoveryPassType
    {
        /// <summary>The first pass, as the program comes on line.</summary>
        Bring_On_Line_Zone,
        /// <summary>The passes that follow, every PassInterval.</summary>
        Maintenance,
        /// <summary>A pass over the endpoints the start sequencer handed in.</summary>
        Local,
    }

    public class DiscoveryCompleteEventArgs : EventArgs
    {
        public DiscoveryCompleteEventArgs(DiscoveryPassType discoveryPassType)
        {
            DiscoveryPassType = discoveryPassType;
        }

        public DiscoveryPassType DiscoveryPassType { get; }
    }

    public class NowDiscoverableEventArgs : EventArgs
    {
        public NowDiscoverableEventArgs(string localInformationEndpoint)
        {
            LocalInformationEndpoint = localInformationEndpoint;
        }

        /// <summary>Where this program answers discovery on its machine ("soap.udp://address:port/").</summary>
        public string LocalInformationEndpoint { get; }
    }
}
