using System;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A connection whose state has changed.</summary>
    public class ConnectionEventArgs : EventArgs
    {
        public ConnectionEventArgs(EndpointConnectionData connection)
        {
            Connection = connection;
        }

        public EndpointConnectionData Connection { get; }
    }
}
