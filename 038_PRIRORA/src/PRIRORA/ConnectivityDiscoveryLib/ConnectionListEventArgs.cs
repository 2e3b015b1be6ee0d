using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>The connections ConnectivityDiscovery knows after a change: copies, which listeners may change.</summary>
    public class ConnectionListEventArgs : EventArgs
    {
        public ConnectionListEventArgs(List<EndpointConnectionData> connectionList)
        {
            ConnectionList = connectionList;
        }

        public List<EndpointConnectionData> ConnectionList { get; }
    }
}
