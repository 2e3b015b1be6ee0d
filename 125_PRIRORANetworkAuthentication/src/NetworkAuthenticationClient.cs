using System;
using System.Diagnostics;
using PRIRORA.Severity;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>The client's side of authentication: what the servers this program connects to ask of it.</summary>
    public class NetworkAuthenticationClient
    {
        private static readonly Lazy<NetworkAuthenticationClient> s_instance = new Lazy<NetworkAuthenticationClient>(() => new NetworkAuthenticationClient());
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkAuthenticationClient");

        public static NetworkAuthenticationClient Instance => s_instance.Value;

        /// <summary>Raised when a server asks this program to disconnect from it; carries the address the server gave.</summary>
        public event EventHandler<DisconnectEventArgs> DisconnectRequested;

        public void HandlePleaseDisconnect(string ipAddress, string networkComponentType)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "HandlePleaseDisconnect: {0} asks {1} to disconnect", ipAddress, networkComponentType);
            DisconnectRequested?.Invoke(this, new DisconnectEventArgs { IpAddress = ipAddress });
        }
    }
}
