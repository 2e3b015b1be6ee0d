using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>The client's side of authentication: what the servers this program connects to ask of it.</summary>
    public class NetworkAuthenticationClient
    {
        private static readonly Lazy<NetworkAuthenticationClient> s_instance = new Lazy<NetworkAuthenticationClient>(() => new NetworkAuthenticationClient());
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkAuthenticationClient");

        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_passwords = new Dictionary<string, string>();
        private readonly Dictionary<string, Server> m_servers = new Dictionary<string, Server>();

        public static NetworkAuthenticationClient Instance => s_instance.Value;

        /// <summary>Raised when a server asks this program to disconnect from it; carries the address the server gave.</summary>
        public event EventHandler<DisconnectEventArgs> DisconnectRequested;

        /// <summary>Raised after an authentication pass with a server, with every server this program authenticates with.</summary>
        public event EventHandler<AuthenticationClientsUpdatedEventArgs> ClientsUpdated;

        /// <summary>A message for the user about the authentication (a wrong password).</summary>
        public event EventHandler<MsgEventArgs> AuthenticationMessageChanged;

        /// <summary>A server asks for a password that this program has not been given.</summary>
        public event EventHandler<PasswordNeededEventArgs> PasswordNeeded;

        public void HandlePleaseDisconnect(string ipAddress, string networkComponentType)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "HandlePleaseDisconnect: {0} asks {1} to disconnect", ipAddress, networkComponentType);
            DisconnectRequested?.Invoke(this, new DisconnectEventArgs { IpAddress = ipAddress });
        }

        /// <summary>True while this program authenticates with the server of that address and kind.</summary>
        public bool ConnectedAndAuthenticating(string ipAddress, NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                return m_servers.ContainsKey(Key(ipAddress, componentType));
            }
        }

        /// <summary>Keeps the password for the server and authenticates with it again when this program is connected to it.</summary>
        public void AddOrReplacePassword(string ipAddress, NetworkComponentType componentType, string password)
        {
            Server server;
            lock (m_lock)
            {
                m_passwords[Key(ipAddress, componentType)] = password;
                m_servers.TryGetValue(Key(ipAddress, componentType), out server);
            }

            if (server != null)
            {
                Authenticate(server.Service, ipAddress, componentType, server.OurIpAddress, server.OurComponentType);
            }
        }

        /// <summary>
        /// One authentication pass with a server's authentication service: subscribe, give the password where one
        /// is needed, and take the key and connection index. A server that cannot be reached is dropped.
        /// </summary>
        public AuthenticatingClientInformation Authenticate(IAuthenticationService service, string ipAddress, NetworkComponentType componentType,
            string ourIpAddress, NetworkComponentType ourComponentType)
        {
            string key = Key(ipAddress, componentType);
            string ourType = ourComponentType.ToString();
            var info = new AuthenticatingClientInformation(ipAddress, componentType);
            bool passwordNeeded = false, passwordRejected = false;
            try
            {
                service.Subscribe(ourIpAddress, ourType);
                info.OtherEndKnowsAboutUs = service.CheckWeAreKnownAbout(ourIpAddress, ourType);
                info.PasswordRequired = service.IsPasswordRequired(ourIpAddress, ourType);
                if (info.PasswordRequired)
                {
                    string password;
                    lock (m_lock)
                    {
                        m_passwords.TryGetValue(key, out password);
                    }

                    if (password == null)
                    {
                        passwordNeeded = true;
                    }
                    else
                    {
                        info.GotValidPassword = service.CheckPasswordValidity(ourIpAddress, ourType, password);
                        passwordRejected = !info.GotValidPassword;
                        info.Key = info.GotValidPassword ? service.GetKeyForIpAddressWithPassword(ourIpAddress, ourType, password) : null;
                    }
                }
                else
                {
                    info.Key = service.GetKeyForIpAddress(ourIpAddress, ourType);
                }

                info.ConnectionIndex = service.GetConnectionIndex(ourIpAddress, ourType);
                lock (m_lock)
                {
                    m_servers[key] = new Server { Service = service, OurIpAddress = ourIpAddress, OurComponentType = ourComponentType, Information = info };
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Authenticate: {0} failed: {1}", key, e.Message);
                info = null;
                lock (m_lock)
                {
                    m_servers.Remove(key);
                }
            }

            if (passwordNeeded)
            {
                PasswordNeeded?.Invoke(this, new PasswordNeededEventArgs { IpAddress = ipAddress, ComponentType = componentType });
            }

            if (passwordRejected)
            {
                AuthenticationMessageChanged?.Invoke(this, new ErrorMsgEventArgs($"Password rejected by {ipAddress}"));
            }

            List<AuthenticatingClientInformation> all;
            lock (m_lock)
            {
                all = m_servers.Values.Select(s => s.Information).ToList();
            }

            ClientsUpdated?.Invoke(this, new AuthenticationClientsUpdatedEventArgs(all));
            return info;
        }

        private static string Key(string ipAddress, NetworkComponentType componentType)
        {
            return ipAddress + "|" + componentType;
        }

        private class Server
        {
            public IAuthenticationService Service;
            public string OurIpAddress;
            public NetworkComponentType OurComponentType;
            public AuthenticatingClientInformation Information;
        }
    }
}
