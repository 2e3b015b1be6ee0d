using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;

namespace PRIRORA.NetworkAuthentication
{
    /// <summary>
    /// The server's side of authentication: the clients that subscribed, which of them are let in, the password
    /// and the keys. A client of a kind set to connect automatically is let in when it subscribes; any other is
    /// let in by the operator (AllowConnection) and, while a password is set, also needs the right password
    /// before it gets its key.
    /// </summary>
    public class AuthenticationDatabase
    {
        private static readonly Lazy<AuthenticationDatabase> s_instance = new Lazy<AuthenticationDatabase>(() => new AuthenticationDatabase());
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AuthenticationDatabase");

        private readonly object m_lock = new object();
        private readonly Dictionary<string, AuthenticatingSubscriberInformation> m_clients = new Dictionary<string, AuthenticatingSubscriberInformation>();
        private readonly Dictionary<string, OperationContext> m_operationContexts = new Dictionary<string, OperationContext>();
        private readonly HashSet<NetworkComponentType> m_autoConnectTypes = new HashSet<NetworkComponentType>();
        private readonly Random m_random = new Random();
        private bool m_remoteConnectionsAllowed = true;
        private string m_password = "";

        public static AuthenticationDatabase Instance => s_instance.Value;

        /// <summary>Raised when a client subscribes, goes, is let in, gives a password or misstates its address.</summary>
        public event EventHandler AuthenticationDatabaseUpdated;

        /// <summary>The password remote clients must give; empty for none.</summary>
        public string Password
        {
            get { lock (m_lock) return m_password; }
            set { lock (m_lock) m_password = value ?? ""; }
        }

        public void SetAutoConnectForComponentType(NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                m_autoConnectTypes.Add(componentType);
            }
        }

        public void StartAuthenticationService()
        {
            new PerSessionManagedService(typeof(AuthenticationService), typeof(IAuthenticationService),
                new[] { DefaultBindings.MakeDefaultNetPipeBinding(), DefaultBindings.MakeDefaultTcpBinding() }).OpenService();
        }

        public bool RemoteConnectionsAllowed()
        {
            lock (m_lock) return m_remoteConnectionsAllowed;
        }

        public void SetRemoteConnectionsAllowed(bool allowed)
        {
            lock (m_lock) m_remoteConnectionsAllowed = allowed;
        }

        /// <summary>Keeps the context of the service call now running, to reach that client's callback later.</summary>
        public void StoreOperationContext(string ipAddress, string componentType)
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return;
            }
            lock (m_lock)
            {
                m_operationContexts[ContextKey(ipAddress, componentType)] = context;
            }
        }

        public void Subscribe(string ipAddress, NetworkComponentType componentType, int sessionId)
        {
            lock (m_lock)
            {
                AuthenticatingSubscriberInformation client = GetOrAdd(ipAddress, componentType);
                client.SessionId = sessionId;
                client.BadIpAddress = null;
                if (m_autoConnectTypes.Contains(componentType))
                {
                    client.ConnectionAccepted = true;
                    client.PasswordAttemptValid = true;
                    client.Key = client.Key ?? NewKey();
                }
                else if (m_password.Length == 0)
                {
                    client.PasswordAttemptValid = true;
                }
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Subscribe: {0} {1} session {2}", ipAddress, componentType, sessionId);
            RaiseUpdated();
        }

        public void Unsubscribe(string ipAddress, NetworkComponentType componentType)
        {
            bool removed;
            lock (m_lock)
            {
                removed = m_clients.Remove(Key(ipAddress, componentType));
            }
            if (removed)
            {
                RaiseUpdated();
            }
        }

        /// <summary>Records a client whose calls came from callersIpAddress while it stated claimedIpAddress.</summary>
        public void SetBadIpAddress(string callersIpAddress, NetworkComponentType componentType, string claimedIpAddress)
        {
            lock (m_lock)
            {
                GetOrAdd(callersIpAddress, componentType).BadIpAddress = claimedIpAddress;
            }
            RaiseUpdated();
        }

        /// <summary>The operator lets a subscribed client in, on the given connection slot.</summary>
        public void AllowConnection(string ipAddress, NetworkComponentType componentType, int? connectionIndex)
        {
            lock (m_lock)
            {
                if (!m_clients.TryGetValue(Key(ipAddress, componentType), out AuthenticatingSubscriberInformation client))
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "AllowConnection: {0} {1} has not subscribed", ipAddress, componentType);
                    return;
                }
                client.ConnectionAccepted = true;
                client.ConnectionIndex = connectionIndex;
                client.Key = client.Key ?? NewKey();
            }
            RaiseUpdated();
        }

        /// <summary>Asks the client to disconnect, through its callback, and forgets it.</summary>
        public void RequestDisconnection(string ipAddress, string componentType)
        {
            OperationContext context;
            lock (m_lock)
            {
                m_operationContexts.TryGetValue(ContextKey(ipAddress, componentType), out context);
                m_operationContexts.Remove(ContextKey(ipAddress, componentType));
            }
            try
            {
                if (context != null && context.Channel.State == CommunicationState.Opened)
                {
                    context.GetCallbackChannel<IAuthenticationServiceCallback>().PleaseDisconnect(ipAddress, componentType);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "RequestDisconnection: {0} {1}: {2}", ipAddress, componentType, e.Message);
            }
            if (Enum.TryParse(componentType, out NetworkComponentType networkComponentType))
            {
                Unsubscribe(ipAddress, networkComponentType);
            }
        }

        public IEnumerable<AuthenticatingSubscriberInformation> GetAuthenticatingClients()
        {
            lock (m_lock)
            {
                return m_clients.Values.ToList();
            }
        }

        public bool AreWeKnownAbout(string ipAddress, NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                return m_clients.ContainsKey(Key(ipAddress, componentType));
            }
        }

        /// <summary>A password is needed from a client not of a kind that connects automatically, while one is set.</summary>
        public bool IsPasswordNeeded(string ipAddress, NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                return m_password.Length > 0 && !m_autoConnectTypes.Contains(componentType);
            }
        }

        /// <summary>Whether the password is right; a subscribed client's attempt is recorded.</summary>
        public bool CheckPasswordValidity(string ipAddress, NetworkComponentType componentType, string password)
        {
            bool valid;
            lock (m_lock)
            {
                valid = !IsPasswordNeeded(ipAddress, componentType) || password == m_password;
                if (!m_clients.TryGetValue(Key(ipAddress, componentType), out AuthenticatingSubscriberInformation client))
                {
                    return valid;
                }
                client.PasswordAttemptValid = valid;
            }
            RaiseUpdated();
            return valid;
        }

        /// <summary>The client's key, once it is let in and has given the password where one is needed; else null.</summary>
        public int? GetKeyForIpAddress(string ipAddress, NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                if (!m_clients.TryGetValue(Key(ipAddress, componentType), out AuthenticatingSubscriberInformation client) || !client.ConnectionAccepted)
                {
                    return null;
                }
                if (IsPasswordNeeded(ipAddress, componentType) && !client.PasswordAttemptValid)
                {
                    return null;
                }
                return client.Key;
            }
        }

        public int? GetKeyForIpAddressWithPassword(string ipAddress, NetworkComponentType componentType, string password)
        {
            return CheckPasswordValidity(ipAddress, componentType, password) ? GetKeyForIpAddress(ipAddress, componentType) : null;
        }

        public bool CheckKeyValidity(string ipAddress, NetworkComponentType componentType, int key)
        {
            return GetKeyForIpAddress(ipAddress, componentType) == key;
        }

        /// <summary>The slot the client was let in on; null until it is let in.</summary>
        public int? GetConnectionIndex(string ipAddress, NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                return m_clients.TryGetValue(Key(ipAddress, componentType), out AuthenticatingSubscriberInformation client) && client.ConnectionAccepted
                    ? client.ConnectionIndex
                    : null;
            }
        }

        private static string Key(string ipAddress, NetworkComponentType componentType)
        {
            return ipAddress + "|" + componentType;
        }

        // A kind has several names (aliases): the context is kept under the one its value prints as.
        private static string ContextKey(string ipAddress, string componentType)
        {
            return Enum.TryParse(componentType, out NetworkComponentType parsed) ? Key(ipAddress, parsed) : ipAddress + "|" + componentType;
        }

        private AuthenticatingSubscriberInformation GetOrAdd(string ipAddress, NetworkComponentType componentType)
        {
            if (!m_clients.TryGetValue(Key(ipAddress, componentType), out AuthenticatingSubscriberInformation client))
            {
                client = new AuthenticatingSubscriberInformation(ipAddress, componentType);
                m_clients.Add(Key(ipAddress, componentType), client);
            }
            return client;
        }

        private int NewKey()
        {
            return m_random.Next(1, int.MaxValue);
        }

        private void RaiseUpdated()
        {
            AuthenticationDatabaseUpdated?.Invoke(this, EventArgs.Empty);
        }
    }
}
