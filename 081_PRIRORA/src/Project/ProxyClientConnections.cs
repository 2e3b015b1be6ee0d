/*
 * Keeps the registry of proxy clients, keyed by each client's UniqueId, and raises added, removed
 * and comms-down events as clients change. AddProxyClient checks the component type, disposes any
 * client already stored under the same id, warns about clients with matching details, stores the
 * client and, for network clients, records its operation context with a keep-alive manager.
 * Removal cancels the client's current request, drops it from the dictionary and the context
 * manager, raises the event and then disposes the client. No locking is done here, and Dictionary
 * is not safe for concurrent writes.
 */
namespace Project
{
    using PRIRORA.ProjectLib;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using PRIRORA.NetworkServiceManagerLib;
    using PRIRORA.Severity;

    class ProxyClientConnections
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ProxyClientConnections", SourceLevels.Warning);
        /// <summary>
        /// AddProxyClient accepts only these five component types; any other type throws.
        /// </summary>
        private readonly HashSet<PRIRORA.NetworkTypes.ComponentType> supportedTypes = new HashSet<PRIRORA.NetworkTypes.ComponentType>() { PRIRORA.NetworkTypes.ComponentType.FrontPanel, PRIRORA.NetworkTypes.ComponentType.DSP, PRIRORA.NetworkTypes.ComponentType.MSP, PRIRORA.NetworkTypes.ComponentType.ACP, PRIRORA.NetworkTypes.ComponentType.AudioServer };
        private readonly Dictionary<Guid, ProxyClient> proxyClients = new Dictionary<Guid, ProxyClient>();
        /// <summary>
        /// Operation contexts of network clients, keyed by UniqueId; the manager is built with a
        /// 45-second TimeSpan.
        /// </summary>
        private readonly OperationContextManagerWithKeepAlive<Guid, IProjectServiceCallback> operationContextManager = new OperationContextManagerWithKeepAlive<Guid, IProjectServiceCallback>(TimeSpan.FromSeconds(45.0));

        public event EventHandler ProxyClientAdded;
        public event EventHandler ProxyClientRemoved;
        public event EventHandler ProxyClientCommsDown;

        public ProxyClient GetProxyClientFromGuid(Guid guid)
        {
            // Linear scan over the values comparing UniqueId; returns null when nothing matches.
            var proxyClient = this.proxyClients.Values.FirstOrDefault(p => p.UniqueId == guid);
            ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "GetProxyClientFromGuid returns {0}", proxyClient != null ? proxyClient.Details.ToString() : "null");
            return proxyClient;
        }
        public List<ProxyClient> GetActiveProxyClients()
        {
            // A client counts as active when its comms are ready and its details report an
            // assignment to data. Both are checked at call time, and the returned list is a
            // snapshot.
            return this.proxyClients.Values.Where(p => p.CommsReady && p.Details.AssignedToData()).ToList();
        }
        public List<ProxyClient> GetAllProxyClients()
        {
            return this.proxyClients.Values.ToList();
        }
        public List<ProxyClient> GetProxyClientsWithIpAddress(string ipAddress)
        {
            return this.proxyClients.Values.Where(p => p.Details.IpAddress == ipAddress).ToList();
        }
        public void FireProxyClientCommsDown(IContextChannel channel)
        {
            // Only NetworkProxyClient instances are searched, and the channel is matched by
            // reference.
            var proxyClient = this.proxyClients.Values.OfType<NetworkProxyClient>().FirstOrDefault(p => p.Channel == channel);
            if (proxyClient != null)
            {
                // The client stays registered; only its current request is cancelled and
                // ProxyClientCommsDown is raised.
                proxyClient.CancelAnyCurrentRequest();
                this.CallProxyClientChangeEvent(this.ProxyClientCommsDown, proxyClient);
            }

            ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "FireProxyClientCommsDown chan={0}, proxy={1}", channel.SessionId, proxyClient != null ? proxyClient.Details.ToString() : "null (not found)");
        }
        public void RemoveProxyClientWithGuid(Guid guid)
        {
            ProxyClient client;
            // An unknown guid is ignored apart from a trace message.
            if (this.proxyClients.TryGetValue(guid, out client))
            {
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "RemoveProxyClientWithGuid called with {0} {1}", guid, client.Details);
                // Order matters: cancel the request, remove the client from the dictionary and the
                // context manager, raise ProxyClientRemoved, then dispose. Handlers therefore
                // receive a client that is not yet disposed.
                client.CancelAnyCurrentRequest();
                this.proxyClients.Remove(guid);
                if (client is NetworkProxyClient)
                {
                    this.operationContextManager.RemoveOperationContext(guid);
                }
                this.CallProxyClientChangeEvent(this.ProxyClientRemoved, client);
                client.Dispose();
            }
            else
            {
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "RemoveProxyClientWithGuid did not find any client with {0}", guid);
            }
        }
        public void RemoveAllNetworkClients()
        {
            // The network clients are copied to a list first, because RemoveProxyClientWithGuid
            // changes the dictionary and enumerating its live values meanwhile would throw.
            var all = this.proxyClients.Values.OfType<NetworkProxyClient>().ToList();

            ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "RemoveAllNetworkClients called with {0} remotes", all.Count);

            foreach (var p in all)
            {
                // Network clients whose details are marked local are kept, though the logged count
                // includes them.
                if (!p.Details.IsLocal)
                {
                    this.RemoveProxyClientWithGuid(p.UniqueId);
                }
            }
        }
        internal void DumpProxyClients()
        {
            foreach (var p in this.GetAllProxyClients())
            {
                // Labels LocalCallbackProxyClient instances as AppLocal and every other type as
                // Network.
                Console.WriteLine("{0} {1}", (p is LocalCallbackProxyClient) ? "AppLocal" : "Network ", p.ToString());
            }
        }
        internal void AddProxyClient(ProxyClient client)
        {
            // Unsupported types are traced and rejected with an exception before any state
            // changes.
            if (!this.IsSupportedType(client))
            {
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Error, 0, "AddProxyClient: Cannot deal with this proxy type {0} yet", client.Details.Type);
                throw new InvalidOperationException("Bad client app component type");
            }

            // A client with the same UniqueId has its request cancelled and is disposed, then
            // overwritten below. No ProxyClientRemoved event is raised for it.
            if (this.proxyClients.ContainsKey(client.UniqueId))
            {
                var existing = this.proxyClients[client.UniqueId];
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "AddProxyClient: refreshing already present client {0}", existing);
                existing.CancelAnyCurrentRequest();
                existing.Dispose();
            }
            // Finds a stored client with equal DataIndex, Type and MachineName. A match only
            // produces a warning, and the new client is still added. The scan runs before the
            // store, so it can match the same-id client that was just disposed.
            var dupe = this.proxyClients.Values.FirstOrDefault(p => object.Equals(p.Details.DataIndex, client.Details.DataIndex) && object.Equals(p.Details.Type, client.Details.Type) && object.Equals(p.Details.MachineName, client.Details.MachineName));
            if (dupe != null)
            {
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Warning, 0, string.Format("AddProxyClient: adding a client whose details match existing client {0}", dupe.Details));
            }
            // Assigning through the indexer adds or replaces, so a repeated id does not throw as
            // Add would.
            this.proxyClients[client.UniqueId] = client;
            var asServer = client as NetworkProxyClient;
            if (asServer != null)
            {
                // Records the network client's current operation context under its id;
                // RemoveProxyClientWithGuid removes it again.
                this.operationContextManager.StoreOperationContext(asServer.UniqueId, asServer.CurrentContext);
            }
            ProxyClientConnections.trace.TraceEvent(TraceEventType.Information, 0, "AddProxyClient called with client {0}", client.Details);
            this.CallProxyClientChangeEvent(this.ProxyClientAdded, client);
        }
        private bool IsSupportedType(ProxyClient client)
        {
            return this.supportedTypes.Contains(client.Details.Type); 
        }
        private void CallProxyClientChangeEvent(EventHandler handler, ProxyClient client)
        {
            try
            {
                // Handler exceptions are traced and swallowed, so a failing subscriber does not
                // abort the add or remove. Subscribers after the throwing one in the invocation
                // list are not called.
                handler?.Invoke(client, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                ProxyClientConnections.trace.TraceEvent(TraceEventType.Error, 0, "CallProxyClientChangeEvent threw {0}", ex);
            }
        }
    }
}
