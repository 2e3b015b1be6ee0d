using System;
using System.Collections.Generic;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>What this program, as a client, knows of its authentication with one server (an address and kind).</summary>
    public class AuthenticatingClientInformation
    {
        public AuthenticatingClientInformation(string ipAddress, NetworkComponentType componentType)
        {
            IpAddress = ipAddress;
            ComponentType = componentType;
        }

        public string IpAddress { get; }
        public NetworkComponentType ComponentType { get; }

        /// <summary>The server asks this client for a password.</summary>
        public bool PasswordRequired { get; internal set; }

        /// <summary>The server took the password this client gave.</summary>
        public bool GotValidPassword { get; internal set; }

        /// <summary>The key the server let this client in with; none until it does.</summary>
        public int? Key { get; internal set; }

        /// <summary>The server knows about this client (its discovery has found it).</summary>
        public bool OtherEndKnowsAboutUs { get; internal set; }

        /// <summary>The connection index (slot) the server gave this client.</summary>
        public int? ConnectionIndex { get; internal set; }

        public override string ToString()
        {
            return $"{IpAddress}-{ComponentType} pwdReq={PasswordRequired} pwdOk={GotValidPassword} key={Key} known={OtherEndKnowsAboutUs} index={ConnectionIndex}";
        }
    }

    /// <summary>The servers this program authenticates with, after one of them changed.</summary>
    public class AuthenticationClientsUpdatedEventArgs : EventArgs
    {
        public AuthenticationClientsUpdatedEventArgs(List<AuthenticatingClientInformation> clientInformation)
        {
            ClientInformation = clientInformation;
        }

        public List<AuthenticatingClientInformation> ClientInformation { get; }
    }

    /// <summary>A server asks for a password that this program does not have.</summary>
    public class PasswordNeededEventArgs : EventArgs
    {
        public string IpAddress { get; set; }
        public NetworkComponentType ComponentType { get; set; }
    }
}
