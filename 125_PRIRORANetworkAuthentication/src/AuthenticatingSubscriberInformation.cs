using System;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>What the server knows of one client (an address and kind) that subscribed to its authentication service.</summary>
    public class AuthenticatingSubscriberInformation
    {
        public AuthenticatingSubscriberInformation(string ipAddress, NetworkComponentType networkComponentType)
        {
            IpAddress = ipAddress;
            NetworkComponentType = networkComponentType;
        }

        public string IpAddress { get; }
        public NetworkComponentType NetworkComponentType { get; }
        public int SessionId { get; internal set; }

        /// <summary>The address the client last claimed that was not its own; null when it claimed its own.</summary>
        public string BadIpAddress { get; internal set; }

        /// <summary>The client stated an address other than the one its calls came from.</summary>
        public bool ConnectionProblem => BadIpAddress != null;

        /// <summary>The server let the client in (its kind connects automatically, or the operator allowed it).</summary>
        public bool ConnectionAccepted { get; internal set; }

        /// <summary>The client gave the right password, or none was needed when it subscribed.</summary>
        public bool PasswordAttemptValid { get; internal set; }

        /// <summary>The key the client gets once let in; it shows it to the server's other services.</summary>
        public int? Key { get; internal set; }

        /// <summary>The connection slot the client was let in on.</summary>
        public int? ConnectionIndex { get; internal set; }

        public void Show(string preamble)
        {
            Console.WriteLine($"{preamble}{IpAddress} {NetworkComponentType} session {SessionId}");
            Console.WriteLine($"{preamble}  accepted {ConnectionAccepted}, password valid {PasswordAttemptValid}, slot {ConnectionIndex?.ToString() ?? "none"}, bad address {BadIpAddress ?? "none"}");
        }
    }
}
