using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.NetworkConnectionManagerLib
{
    /// <summary>
    /// Chooses the endpoint a program connects to for a kind of component, among those the network database
    /// found. The rules, in order:
    /// 1. a machine set for the kind (SetMachineIpAddressForComponentType), or no machine at all
    ///    (SetNoMachineMachineForComponentType), until cleared;
    /// 2. else its endpoint master (SetEndpointMaster): the kind is taken from the machine where the master
    ///    kind resolves, and not at all while the master is not found;
    ///    (a service set to ignore them, SetServiceToIgnoreEndpointMasterOrMachine, skips rules 1 and 2;)
    /// 3. else, when set (SetResolveComponentUsingNetworkGroup), only the machines of this machine's network
    ///    group with one of the ranks, the first rank first;
    /// 4. this machine first, then the machines of its network group, then the others.
    /// On this machine a named pipe endpoint is taken before the others; other machines are reached over TCP.
    /// It also keeps the surface id: the connectivity mode with the connection index (SetConnectionIndex), or,
    /// when a surface id master is set, with the network index of the machine where that kind resolves.
    /// The connection service is the thread on which the managed clients make their connection attempts.
    /// </summary>
    public class NetworkConnectionManager
    {
        private static readonly Lazy<NetworkConnectionManager> s_instance = new Lazy<NetworkConnectionManager>(
            () => new NetworkConnectionManager(NetworkDatabase.Instance, NetworkGroupManager.Instance));

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkConnectionManager", SourceLevels.Information);

        /// <summary>The pause between connection passes (a rule or discovery change starts one at once).</summary>
        private static readonly TimeSpan s_passInterval = TimeSpan.FromSeconds(2);

        private static readonly object s_localAddressesLock = new object();
        private static HashSet<IPAddress> s_localAddresses;
        private static DateTime s_localAddressesTime;

        private readonly NetworkDatabase m_networkDatabase;
        private readonly NetworkGroupManager m_networkGroupManager;
        private readonly object m_lock = new object();

        /// <summary>The machine's address for each kind; null for no machine.</summary>
        private readonly Dictionary<NetworkComponentType, string> m_machineForComponentType = new Dictionary<NetworkComponentType, string>();
        private readonly Dictionary<NetworkComponentType, NetworkComponentType> m_endpointMasters = new Dictionary<NetworkComponentType, NetworkComponentType>();
        private readonly Dictionary<NetworkComponentType, MachineRank[]> m_networkGroupRanks = new Dictionary<NetworkComponentType, MachineRank[]>();
        private readonly HashSet<Tuple<NetworkComponentType, string>> m_servicesIgnoringMasterOrMachine = new HashSet<Tuple<NetworkComponentType, string>>();
        private readonly Dictionary<object, Action<object, SurfaceId?>> m_surfaceIdCallbacks = new Dictionary<object, Action<object, SurfaceId?>>();
        private NetworkComponentType? m_surfaceIdMaster;
        private int? m_connectionIndex;
        private ConnectivityMode m_connectivityMode;
        private SurfaceId? m_lastSurfaceId;

        private readonly List<Action> m_connectionPasses = new List<Action>();
        private readonly AutoResetEvent m_wake = new AutoResetEvent(false);
        private readonly object m_passLock = new object();
        private Thread m_connectionThread;
        private long m_passesStarted;
        private long m_passesCompleted;

        public NetworkConnectionManager(NetworkDatabase networkDatabase, NetworkGroupManager networkGroupManager)
        {
            m_networkDatabase = networkDatabase;
            m_networkGroupManager = networkGroupManager;
            m_networkDatabase.ComponentsChanged += (sender, e) => RulesOrComponentsChanged();
        }

        public static NetworkConnectionManager Instance => s_instance.Value;

        /// <summary>Raised when the surface id changes (or becomes known, or is cleared).</summary>
        public event EventHandler SurfaceIdChanged;

        #region Resolve rules

        public void SetMachineIpAddressForComponentType(NetworkComponentType componentType, string ipAddress)
        {
            SetRule(() => m_machineForComponentType[componentType] = ipAddress, "machine {1} for {0}", componentType, ipAddress);
        }

        /// <summary>No machine provides the kind: its clients disconnect and stay so until the rule is cleared.</summary>
        public void SetNoMachineMachineForComponentType(NetworkComponentType componentType)
        {
            SetRule(() => m_machineForComponentType[componentType] = null, "no machine for {0}", componentType);
        }

        public void ClearMachineIpAddressForComponentType(NetworkComponentType componentType)
        {
            SetRule(() => m_machineForComponentType.Remove(componentType), "no machine rule for {0}", componentType);
        }

        /// <summary>The kind is taken from the machine where the master kind resolves.</summary>
        public void SetEndpointMaster(NetworkComponentType componentType, NetworkComponentType endpointMaster)
        {
            SetRule(() => m_endpointMasters[componentType] = endpointMaster, "endpoint master of {0} is {1}", componentType, endpointMaster);
        }

        /// <summary>The kind is taken from the machines of this network group with these ranks (any rank when none given).</summary>
        public void SetResolveComponentUsingNetworkGroup(NetworkComponentType componentType, params MachineRank[] machineRanks)
        {
            SetRule(() => m_networkGroupRanks[componentType] = machineRanks ?? new MachineRank[0], "{0} resolves in the network group, ranks {1}",
                componentType, string.Join(", ", machineRanks ?? new MachineRank[0]));
        }

        /// <summary>That service of the kind is resolved without its endpoint master or machine rule.</summary>
        public void SetServiceToIgnoreEndpointMasterOrMachine(NetworkComponentType componentType, string serviceTypeName)
        {
            SetRule(() => m_servicesIgnoringMasterOrMachine.Add(Tuple.Create(componentType, serviceTypeName)),
                "{1} of {0} ignores endpoint master and machine", componentType, serviceTypeName);
        }

        /// <summary>
        /// The endpoint of the service to connect to, for the schemes of the client's bindings; null when none
        /// is found or allowed.
        /// </summary>
        public Uri ResolveEndpoint(NetworkComponentType componentType, string serviceTypeName, IEnumerable<string> schemes)
        {
            var schemeList = schemes.ToList();
            foreach (DiscoveredComponent component in ResolveComponents(componentType, serviceTypeName, 0))
            {
                bool local = IsLocalAddress(component.IpAddress);
                foreach (string scheme in schemeList.OrderBy(s => local && s == Uri.UriSchemeNetPipe ? 0 : 1))
                {
                    if (scheme == Uri.UriSchemeNetPipe && !local)
                    {
                        continue;
                    }
                    DiscoveredEndpoint endpoint = component.Endpoints.FirstOrDefault(e => e.ContractTypeName == serviceTypeName && e.Uri.Scheme == scheme);
                    if (endpoint != null)
                    {
                        return endpoint.Uri;
                    }
                }
            }
            return null;
        }

        /// <summary>Whether the endpoint is on this machine (a named pipe, or an address of this machine).</summary>
        public static bool IsLocalEndpoint(Uri endpoint)
        {
            return endpoint != null && (endpoint.Scheme == Uri.UriSchemeNetPipe || endpoint.IsLoopback || IsLocalAddress(endpoint.Host));
        }

        /// <summary>The components of the kind (providing the service, when named) in the order the rules prefer them.</summary>
        private List<DiscoveredComponent> ResolveComponents(NetworkComponentType componentType, string serviceTypeName, int depth)
        {
            var components = m_networkDatabase.GetDiscoveredComponents().Where(c => (c.ComponentType & componentType) != 0);
            if (serviceTypeName != null)
            {
                components = components.Where(c => c.Endpoints.Any(e => e.ContractTypeName == serviceTypeName));
            }

            bool hasMachine, hasMaster;
            string machine;
            NetworkComponentType master;
            MachineRank[] ranks;
            lock (m_lock)
            {
                bool ignore = serviceTypeName != null && m_servicesIgnoringMasterOrMachine.Contains(Tuple.Create(componentType, serviceTypeName));
                hasMachine = m_machineForComponentType.TryGetValue(componentType, out machine) && !ignore;
                hasMaster = m_endpointMasters.TryGetValue(componentType, out master) && !ignore;
                m_networkGroupRanks.TryGetValue(componentType, out ranks);
            }

            if (hasMachine)
            {
                return machine == null
                    ? new List<DiscoveredComponent>()
                    : components.Where(c => c.IpAddress == machine || c.Endpoints.Any(e => e.Uri.Host == machine)).ToList();
            }
            // A chain of masters that leads back to itself resolves nothing.
            if (hasMaster && depth < 8)
            {
                DiscoveredComponent masterComponent = ResolveComponents(master, null, depth + 1).FirstOrDefault();
                return masterComponent == null
                    ? new List<DiscoveredComponent>()
                    : components.Where(c => c.IpAddress == masterComponent.IpAddress).ToList();
            }
            if (hasMaster)
            {
                return new List<DiscoveredComponent>();
            }

            string networkGroup = m_networkGroupManager.GetNetworkGroup();
            if (ranks != null)
            {
                return components
                    .Where(c => networkGroup.Length > 0 && c.NetworkGroup == networkGroup && (ranks.Length == 0 || ranks.Contains(c.MachineRank)))
                    .OrderBy(c => ranks.Length == 0 ? 0 : Array.IndexOf(ranks, c.MachineRank))
                    .ThenBy(c => IsLocalAddress(c.IpAddress) ? 0 : 1)
                    .ToList();
            }
            return components
                .OrderBy(c => IsLocalAddress(c.IpAddress) ? 0 : networkGroup.Length > 0 && c.NetworkGroup == networkGroup ? 1 : 2)
                .ThenBy(c => c.IpAddress, StringComparer.Ordinal)
                .ToList();
        }

        private static bool IsLocalAddress(string ipAddress)
        {
            if (!IPAddress.TryParse(ipAddress, out IPAddress address))
            {
                return ipAddress == "localhost";
            }
            return IPAddress.IsLoopback(address) || LocalAddresses().Contains(address);
        }

        /// <summary>This machine's addresses, listed again at most every half minute.</summary>
        private static HashSet<IPAddress> LocalAddresses()
        {
            lock (s_localAddressesLock)
            {
                if (s_localAddresses == null || DateTime.UtcNow - s_localAddressesTime > TimeSpan.FromSeconds(30))
                {
                    try
                    {
                        s_localAddresses = new HashSet<IPAddress>(NetworkInterface.GetAllNetworkInterfaces()
                            .SelectMany(i => i.GetIPProperties().UnicastAddresses).Select(u => u.Address));
                    }
                    catch (NetworkInformationException e)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "LocalAddresses: cannot list the addresses of this machine: {0}", e.Message);
                        s_localAddresses = new HashSet<IPAddress>();
                    }
                    s_localAddressesTime = DateTime.UtcNow;
                }
                return s_localAddresses;
            }
        }

        private void SetRule(Action change, string format, params object[] args)
        {
            lock (m_lock)
            {
                change();
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Rule: " + format, args);
            RulesOrComponentsChanged();
        }

        private void RulesOrComponentsChanged()
        {
            UpdateSurfaceId();
            m_wake.Set();
        }

        #endregion

        #region Surface id

        /// <summary>The kind whose machine's network index is the surface id's connection index.</summary>
        public void SetSurfaceIdMaster(NetworkComponentType componentType)
        {
            SetRule(() => m_surfaceIdMaster = componentType, "surface id master is {0}", componentType);
        }

        public void SetConnectionIndex(int connectionIndex)
        {
            SetRule(() => m_connectionIndex = connectionIndex, "connection index {0}", connectionIndex);
        }

        public void SetConnectivityMode(ConnectivityMode connectivityMode)
        {
            SetRule(() => m_connectivityMode = connectivityMode, "connectivity mode {0}", connectivityMode);
        }

        /// <summary>Forgets the connection index: no surface id until one is set again.</summary>
        public void ClearSurfaceId()
        {
            SetRule(() => m_connectionIndex = null, "surface id cleared");
        }

        /// <summary>The surface id, or null while it is not known (worked out again on each rule or discovery change).</summary>
        public SurfaceId? GetSurfaceId()
        {
            lock (m_lock)
            {
                return m_lastSurfaceId;
            }
        }

        /// <summary>Called under m_lock.</summary>
        private SurfaceId? ComputeSurfaceId()
        {
            int? connectionIndex = m_surfaceIdMaster.HasValue
                ? ResolveComponents(m_surfaceIdMaster.Value, null, 0).FirstOrDefault()?.NetworkIndex
                : m_connectionIndex;
            return connectionIndex.HasValue ? new SurfaceId(m_connectivityMode, connectionIndex.Value) : (SurfaceId?)null;
        }

        /// <summary>
        /// The surface id now; the callback is called with the state and the new id each time it changes. One
        /// callback is kept per state: a second call with the same state replaces the first.
        /// </summary>
        public SurfaceId? GetSurfaceIdCallback(Action<object, SurfaceId?> callback, object state)
        {
            lock (m_lock)
            {
                m_surfaceIdCallbacks[state ?? callback] = callback;
            }
            return GetSurfaceId();
        }

        private void UpdateSurfaceId()
        {
            SurfaceId? surfaceId;
            List<KeyValuePair<object, Action<object, SurfaceId?>>> callbacks;
            lock (m_lock)
            {
                surfaceId = ComputeSurfaceId();
                if (Nullable.Equals(surfaceId, m_lastSurfaceId))
                {
                    return;
                }
                m_lastSurfaceId = surfaceId;
                callbacks = m_surfaceIdCallbacks.ToList();
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Surface id is now {0}", surfaceId?.ToString() ?? "unknown");
            SurfaceIdChanged?.Invoke(this, EventArgs.Empty);
            foreach (var callback in callbacks)
            {
                try
                {
                    callback.Value(callback.Key, surfaceId);
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateSurfaceId: callback failed: {0}", e);
                }
            }
        }

        #endregion

        #region Connection service

        /// <summary>Adds a managed client's connection attempt to each pass of the connection service, and starts it.</summary>
        public void AddConnectionPass(Action connectionPass)
        {
            lock (m_connectionPasses)
            {
                m_connectionPasses.Add(connectionPass);
            }
            StartConnectionThread();
            m_wake.Set();
        }

        public void RemoveConnectionPass(Action connectionPass)
        {
            lock (m_connectionPasses)
            {
                m_connectionPasses.Remove(connectionPass);
            }
        }

        /// <summary>
        /// Starts the connection passes, if no client has yet. When it can wait, returns once a whole pass has
        /// run after the call: each client then has made its attempt to connect.
        /// </summary>
        public void StartConnectionService(bool canWaitForSubSystemsToFinishConnecting)
        {
            long pass;
            lock (m_passLock)
            {
                pass = m_passesStarted + 1;
            }
            StartConnectionThread();
            m_wake.Set();
            if (canWaitForSubSystemsToFinishConnecting)
            {
                lock (m_passLock)
                {
                    while (m_passesCompleted < pass)
                    {
                        Monitor.Wait(m_passLock);
                    }
                }
            }
        }

        private void StartConnectionThread()
        {
            lock (m_passLock)
            {
                if (m_connectionThread == null)
                {
                    m_connectionThread = new Thread(RunConnectionPasses) { IsBackground = true, Name = "NetworkConnectionManager connection service" };
                    m_connectionThread.Start();
                }
            }
        }

        private void RunConnectionPasses()
        {
            while (true)
            {
                lock (m_passLock)
                {
                    m_passesStarted++;
                }
                Action[] passes;
                lock (m_connectionPasses)
                {
                    passes = m_connectionPasses.ToArray();
                }
                foreach (Action pass in passes)
                {
                    try
                    {
                        pass();
                    }
                    catch (Exception e)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Connection pass failed: {0}", e);
                    }
                }
                lock (m_passLock)
                {
                    m_passesCompleted++;
                    Monitor.PulseAll(m_passLock);
                }
                m_wake.WaitOne(s_passInterval);
            }
        }

        #endregion
    }
}
