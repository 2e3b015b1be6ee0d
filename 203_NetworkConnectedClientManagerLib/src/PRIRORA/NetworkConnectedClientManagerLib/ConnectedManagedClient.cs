using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceModel.Channels;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkConnectedClientManagerLib
{
    /// <summary>
    /// A proxy kept connected to the service of a kind of component, at the endpoint the connection manager
    /// resolves. Once started, each pass of the connection service checks the connection (a keep-alive now
    /// and then) and the endpoint: a lost connection is reported and made again, and when the endpoint
    /// resolves elsewhere (or nowhere) the client disconnects, after PrepareForDisconnect, and connects there.
    /// </summary>
    public abstract class ConnectedManagedClient<TService> : ManagedClient<TService> where TService : class, IKeepAlive
    {
        private static readonly TimeSpan s_keepAliveInterval = TimeSpan.FromSeconds(10);

        private readonly NetworkConnectionManager m_connectionManager;
        private readonly NetworkComponentType m_componentType;
        private readonly string m_serviceTypeName;
        private readonly Action m_connectionPass;
        private readonly object m_passLock = new object();
        private DateTime m_lastKeepAlive;

        protected ConnectedManagedClient(NetworkConnectionManager connectionManager, NetworkComponentType componentType,
            string serviceTypeName, bool asynchronous, Binding[] bindings)
            : base(asynchronous, bindings)
        {
            m_connectionManager = connectionManager;
            m_componentType = componentType;
            m_serviceTypeName = serviceTypeName;
            m_connectionPass = ConnectionPass;
        }

        /// <summary>Raised while still connected, before the client disconnects on purpose.</summary>
        public event EventHandler PrepareForDisconnect;

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateHasChanged;

        /// <summary>True from StartConnecting until StopConnecting.</summary>
        public bool ConnectionStarted { get; private set; }

        public void StartConnecting()
        {
            lock (m_passLock)
            {
                if (ConnectionStarted)
                {
                    return;
                }
                ConnectionStarted = true;
                if (!m_asynchronous)
                {
                    ConnectionPass();
                }
            }
            m_connectionManager.AddConnectionPass(m_connectionPass);
        }

        public void StopConnecting()
        {
            m_connectionManager.RemoveConnectionPass(m_connectionPass);
            lock (m_passLock)
            {
                ConnectionStarted = false;
                Disconnect(false);
            }
        }

        /// <summary>The address of the service's machine, or null when not connected.</summary>
        public IPAddress GetServiceEndpointIp()
        {
            Uri endpoint = Endpoint;
            if (endpoint == null)
            {
                return null;
            }
            if (IPAddress.TryParse(endpoint.Host, out IPAddress address))
            {
                return address;
            }
            return NetworkConnectionManager.IsLocalEndpoint(endpoint) ? IPAddress.Loopback : null;
        }

        private void ConnectionPass()
        {
            lock (m_passLock)
            {
                if (!ConnectionStarted)
                {
                    return;
                }
                Uri endpoint = m_connectionManager.ResolveEndpoint(m_componentType, m_serviceTypeName, m_bindings.Select(b => b.Scheme));
                if (Endpoint != null)
                {
                    if (!Connected() || !KeepAlive())
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "{0}: lost the connection to {1}", typeof(TService).Name, Endpoint);
                        Disconnect(true);
                    }
                    else if (endpoint != Endpoint)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: endpoint now resolves to {1}", typeof(TService).Name,
                            endpoint?.ToString() ?? "nothing");
                        Disconnect(false);
                    }
                    else
                    {
                        return;
                    }
                }
                if (endpoint != null && Open(endpoint))
                {
                    m_lastKeepAlive = DateTime.UtcNow;
                    RaiseConnectionStateHasChanged(new ConnectionStateChangedEventArgs(true, false));
                }
            }
        }

        private bool KeepAlive()
        {
            if (DateTime.UtcNow - m_lastKeepAlive < s_keepAliveInterval)
            {
                return true;
            }
            try
            {
                lock (ClientLock)
                {
                    Client.OneWayKeepAlive(typeof(TService).Name);
                }
                m_lastKeepAlive = DateTime.UtcNow;
                return true;
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "{0}: keep-alive failed: {1}", typeof(TService).Name, e.Message);
                return false;
            }
        }

        private void Disconnect(bool faulted)
        {
            if (Endpoint == null)
            {
                return;
            }
            if (Connected())
            {
                try
                {
                    PrepareForDisconnect?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "PrepareForDisconnect handler failed: {0}", e);
                }
            }
            CloseChannel();
            RaiseConnectionStateHasChanged(new ConnectionStateChangedEventArgs(false, faulted));
        }

        private void RaiseConnectionStateHasChanged(ConnectionStateChangedEventArgs e)
        {
            try
            {
                ConnectionStateHasChanged?.Invoke(this, e);
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ConnectionStateHasChanged handler failed: {0}", exception);
            }
        }
    }
}
