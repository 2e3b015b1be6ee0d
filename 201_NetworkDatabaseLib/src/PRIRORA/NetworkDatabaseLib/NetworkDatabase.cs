using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.Severity;

namespace PRIRORA.NetworkDatabaseLib
{
    /// <summary>
    /// The programs found on the network and the endpoints of their services. A discoverable program answers
    /// probes with its kind, machine, group and the endpoints of the services it registered
    /// (NetworkServiceManager); a discovering one probes the multicast group now and then and keeps the
    /// answers. On one machine the start sequencer hands in each program's local information endpoint,
    /// which is probed directly.
    /// WCF discovery (System.ServiceModel.Discovery) does not work under Mono (a ServiceHost refuses the
    /// discovery endpoint and the announcement client fails), so discovery runs over plain UDP multicast
    /// with the same roles: probe, answer, bye.
    /// </summary>
    public class NetworkDatabase : IDisposable
    {
        private const string ProbeKind = "Probe";
        private const string HelloKind = "Hello";
        private const string ByeKind = "Bye";

        private static readonly Lazy<NetworkDatabase> s_instance =
            new Lazy<NetworkDatabase>(() => new NetworkDatabase(NetworkDatabaseSettings.FromConfiguration()));

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("NetworkDatabase", SourceLevels.Information);
        private static readonly DataContractSerializer s_serializer = new DataContractSerializer(typeof(DiscoveredComponent));

        private readonly NetworkDatabaseSettings m_settings;
        private readonly NetworkGroupManager m_networkGroupManager;
        private readonly Guid m_instanceId = Guid.NewGuid();
        private readonly Dictionary<Guid, DiscoveredComponent> m_components = new Dictionary<Guid, DiscoveredComponent>();
        private readonly UdpClient m_unicastClient;
        private readonly object m_lock = new object();
        private UdpClient m_multicastClient;
        private Thread m_discoveryThread;
        private readonly ManualResetEvent m_stop = new ManualResetEvent(false);
        private bool m_discoverable;
        private bool m_disposed;

        /// <param name="networkGroupManager">This machine's group and rank; NetworkGroupManager.Instance when null.</param>
        public NetworkDatabase(NetworkDatabaseSettings settings, NetworkGroupManager networkGroupManager = null)
        {
            m_settings = settings;
            m_networkGroupManager = networkGroupManager ?? NetworkGroupManager.Instance;
            m_unicastClient = new UdpClient(new IPEndPoint(settings.InterfaceAddress, 0));
            m_unicastClient.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface,
                settings.InterfaceAddress.GetAddressBytes());
            m_unicastClient.MulticastLoopback = true;
            var endpoint = (IPEndPoint)m_unicastClient.Client.LocalEndPoint;
            LocalInformationEndpoint = "soap.udp://" + endpoint.Address + ":" + endpoint.Port + "/";
            StartReceiving(m_unicastClient, "NetworkDatabase unicast");
        }

        public static NetworkDatabase Instance => s_instance.Value;

        /// <summary>The kind of this program, as given to StartDiscovering.</summary>
        public NetworkComponentType ComponentType { get; private set; }

        /// <summary>Where this program answers discovery directly.</summary>
        public string LocalInformationEndpoint { get; }

        /// <summary>Raised after each discovery pass.</summary>
        public event EventHandler<DiscoveryCompleteEventArgs> DiscoveryComplete;

        /// <summary>Raised once the program answers discovery, with its local information endpoint.</summary>
        public event EventHandler<NowDiscoverableEventArgs> NowDiscoverable;

        /// <summary>Raised by StartLocalDiscovery: the program's start sequencer client is to hand in the local
        /// information endpoints of the machine's programs (InformLocalEndpoints).</summary>
        public event EventHandler DeliverLocalEndpoints;

        /// <summary>Raised when a component is found, changes or goes.</summary>
        public event EventHandler ComponentsChanged;

        /// <summary>Answer probes from now on, on the multicast group and on the local information endpoint.</summary>
        public void MakeDiscoverable()
        {
            lock (m_lock)
            {
                if (m_discoverable)
                {
                    return;
                }
                m_discoverable = true;
                var client = new UdpClient { ExclusiveAddressUse = false };
                try
                {
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    client.Client.Bind(new IPEndPoint(IPAddress.Any, m_settings.Port));
                    client.JoinMulticastGroup(m_settings.MulticastAddress, m_settings.InterfaceAddress);
                    m_multicastClient = client;
                    StartReceiving(client, "NetworkDatabase multicast");
                }
                catch (SocketException e)
                {
                    // Still found through the local information endpoint.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "MakeDiscoverable: cannot join {0}:{1}: {2}",
                        m_settings.MulticastAddress, m_settings.Port, e.Message);
                    client.Close();
                }
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "MakeDiscoverable: answering at {0}", LocalInformationEndpoint);
            NowDiscoverable?.Invoke(this, new NowDiscoverableEventArgs(LocalInformationEndpoint));
        }

        /// <summary>
        /// Sets this program's kind and starts the discovery passes: the first at once, then one every
        /// PassInterval. A component that answered neither a pass nor the one before is dropped.
        /// </summary>
        public void StartDiscovering(NetworkComponentType componentType)
        {
            lock (m_lock)
            {
                ComponentType = componentType;
                if (m_discoveryThread != null)
                {
                    return;
                }
                m_discoveryThread = new Thread(RunDiscoveryPasses) { IsBackground = true, Name = "NetworkDatabase discovery" };
                m_discoveryThread.Start();
            }
        }

        /// <summary>Asks for the local information endpoints of this machine's programs.</summary>
        public void StartLocalDiscovery()
        {
            DeliverLocalEndpoints?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Probes each given local information endpoint, then raises DiscoveryComplete (Local).</summary>
        public void InformLocalEndpoints(List<string> localEndpoints)
        {
            foreach (string localEndpoint in localEndpoints.Where(e => e != LocalInformationEndpoint))
            {
                try
                {
                    var uri = new Uri(localEndpoint);
                    Send(MakeMessage(ProbeKind), new IPEndPoint(IPAddress.Parse(uri.Host), uri.Port));
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "InformLocalEndpoints: cannot probe \"{0}\": {1}", localEndpoint, e.Message);
                }
            }
            new Thread(() =>
            {
                if (!m_stop.WaitOne(m_settings.ReplyWait))
                {
                    DiscoveryComplete?.Invoke(this, new DiscoveryCompleteEventArgs(DiscoveryPassType.Local));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>The components found so far.</summary>
        public List<DiscoveredComponent> GetDiscoveredComponents()
        {
            lock (m_components)
            {
                return m_components.Values.ToList();
            }
        }

        public List<Uri> GetAllEndpointsOfTypeAndSchemeForComponent(string contractTypeName, string scheme, NetworkComponentType componentType)
        {
            return FindEndpoints(c => (c.ComponentType & componentType) != 0, e => e.ContractTypeName == contractTypeName && e.Uri.Scheme == scheme).ToList();
        }

        public IEnumerable<Uri> GetAllEndpointsOfTypeForComponent(Type contractType, NetworkComponentType componentType)
        {
            return FindEndpoints(c => (c.ComponentType & componentType) != 0, e => e.ContractTypeName == contractType.ToString());
        }

        /// <summary>The first endpoint of the contract and scheme on the machine at that address, or null.</summary>
        public Uri FindEndpoint(string contractTypeName, string scheme, NetworkComponentType componentType, string ipAddress)
        {
            return FindEndpoints(c => (c.ComponentType & componentType) != 0 && c.IpAddress == ipAddress,
                e => e.ContractTypeName == contractTypeName && e.Uri.Scheme == scheme).FirstOrDefault();
        }

        /// <summary>The TCP endpoints of the contract on the components of that kind in this machine's network group.</summary>
        public IEnumerable<Uri> FindAllGroupedEndpoints(Type contractType, NetworkComponentType componentType)
        {
            string networkGroup = m_networkGroupManager.GetNetworkGroup();
            return FindEndpoints(c => (c.ComponentType & componentType) != 0 && networkGroup.Length > 0 && c.NetworkGroup == networkGroup,
                e => e.ContractTypeName == contractType.ToString() && e.Uri.Scheme == Uri.UriSchemeNetTcp);
        }

        /// <summary>The kind of the component with that endpoint; the contract may be given by its short name.</summary>
        public NetworkComponentType? GetNetworkComponentTypeForEndpoint(string contractName, Uri endpoint)
        {
            return GetDiscoveredComponents()
                .FirstOrDefault(c => c.Endpoints.Any(e => e.Uri == endpoint &&
                                                          (e.ContractTypeName == contractName || e.ContractTypeName.EndsWith("." + contractName))))
                ?.ComponentType;
        }

        /// <summary>The addresses of the machines in that group with a component of that kind.</summary>
        public IEnumerable<string> FindMachinesProvidingComponentInGivenNetworkGroup(NetworkComponentType componentType, string networkGroup)
        {
            return GetDiscoveredComponents()
                .Where(c => (c.ComponentType & componentType) != 0 && c.NetworkGroup == networkGroup)
                .Select(c => c.IpAddress).Distinct();
        }

        /// <summary>The network group of the machine at that address, or null when no component there is known.</summary>
        public string GetNetworkGroup(string ipAddress) => AtAddress(ipAddress)?.NetworkGroup;

        public string GetMachineName(string ipAddress) => AtAddress(ipAddress)?.MachineName;

        public string GetUserName(string ipAddress) => AtAddress(ipAddress)?.UserName;

        public bool MachineInSameNetworkGroupAsUs(string ipAddress)
        {
            string networkGroup = m_networkGroupManager.GetNetworkGroup();
            return networkGroup.Length > 0 && GetNetworkGroup(ipAddress) == networkGroup;
        }

        /// <summary>
        /// Whether a component of the named kind at that address has found this program; null when nothing at
        /// that address is known.
        /// </summary>
        public bool? DoTheyKnowAboutUs(string ipAddress, string componentTypeName)
        {
            var components = GetDiscoveredComponents().Where(c => c.IpAddress == ipAddress).ToList();
            if (components.Count == 0)
            {
                return null;
            }
            if (Enum.TryParse(componentTypeName, out NetworkComponentType componentType))
            {
                components = components.Where(c => (c.ComponentType & componentType) != 0).ToList();
            }
            return components.Any(c => c.Known.Any(known => known.StartsWith(m_instanceId + "|")));
        }

        public void Dispose()
        {
            lock (m_lock)
            {
                if (m_disposed)
                {
                    return;
                }
                m_disposed = true;
            }
            m_stop.Set();
            if (m_discoverable)
            {
                Send(MakeMessage(ByeKind), new IPEndPoint(m_settings.MulticastAddress, m_settings.Port));
            }
            m_multicastClient?.Close();
            m_unicastClient.Close();
        }

        private DiscoveredComponent AtAddress(string ipAddress)
        {
            return GetDiscoveredComponents().FirstOrDefault(c => c.IpAddress == ipAddress);
        }

        private IEnumerable<Uri> FindEndpoints(Func<DiscoveredComponent, bool> componentMatch, Func<DiscoveredEndpoint, bool> endpointMatch)
        {
            return GetDiscoveredComponents().Where(componentMatch).SelectMany(c => c.Endpoints).Where(endpointMatch)
                .Select(e => e.Uri).Distinct().ToList();
        }

        private void RunDiscoveryPasses()
        {
            DiscoveryPassType passType = DiscoveryPassType.Bring_On_Line_Zone;
            DateTime previousPassStart = DateTime.MinValue;
            do
            {
                DateTime passStart = DateTime.UtcNow;
                Send(MakeMessage(ProbeKind), new IPEndPoint(m_settings.MulticastAddress, m_settings.Port));
                if (m_stop.WaitOne(m_settings.ReplyWait))
                {
                    return;
                }
                DropSilentComponents(previousPassStart);
                previousPassStart = passStart;
                DiscoveryComplete?.Invoke(this, new DiscoveryCompleteEventArgs(passType));
                passType = DiscoveryPassType.Maintenance;
            }
            while (!m_stop.WaitOne(m_settings.PassInterval));
        }

        /// <summary>Drops the components not heard from since the start of the pass before this one.</summary>
        private void DropSilentComponents(DateTime seenSince)
        {
            bool dropped;
            lock (m_components)
            {
                var silent = m_components.Values.Where(c => c.LastSeen < seenSince).Select(c => c.InstanceId).ToList();
                silent.ForEach(id => m_components.Remove(id));
                dropped = silent.Count > 0;
            }
            if (dropped)
            {
                ComponentsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private DiscoveredComponent MakeMessage(string kind)
        {
            var message = new DiscoveredComponent { Kind = kind, InstanceId = m_instanceId };
            if (kind == HelloKind)
            {
                message.ComponentType = ComponentType;
                message.MachineName = Environment.MachineName;
                message.UserName = Environment.UserName;
                message.NetworkGroup = m_networkGroupManager.GetNetworkGroup();
                message.NetworkIndex = m_networkGroupManager.GetNetworkIndex();
                message.MachineRank = m_networkGroupManager.GetMachineRank();
                message.Endpoints = NetworkServiceManager.Instance.Services
                    .Where(service => service.ServiceAvailable)
                    .SelectMany(service => service.BaseAddresses.Select(address =>
                        new DiscoveredEndpoint { ContractTypeName = service.ServiceTypeName, Address = address }))
                    .ToList();
                message.Known = GetDiscoveredComponents().Select(c => c.InstanceId + "|" + (long)c.ComponentType).ToList();
            }
            return message;
        }

        private void Send(DiscoveredComponent message, IPEndPoint destination)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    s_serializer.WriteObject(stream, message);
                    m_unicastClient.Send(stream.GetBuffer(), (int)stream.Length, destination);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Send: {0} to {1} failed: {2}", message.Kind, destination, e.Message);
            }
        }

        private void StartReceiving(UdpClient client, string threadName)
        {
            new Thread(() => Receive(client)) { IsBackground = true, Name = threadName }.Start();
        }

        private void Receive(UdpClient client)
        {
            while (true)
            {
                IPEndPoint sender = null;
                byte[] datagram;
                try
                {
                    datagram = client.Receive(ref sender);
                }
                catch (Exception)
                {
                    // The socket was closed: Dispose.
                    return;
                }

                try
                {
                    var message = (DiscoveredComponent)s_serializer.ReadObject(new MemoryStream(datagram));
                    if (message.InstanceId != m_instanceId)
                    {
                        Handle(message, sender);
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Receive: bad message from {0}: {1}", sender, e.Message);
                }
            }
        }

        private void Handle(DiscoveredComponent message, IPEndPoint sender)
        {
            switch (message.Kind)
            {
                case ProbeKind:
                    if (m_discoverable)
                    {
                        Send(MakeMessage(HelloKind), sender);
                    }
                    break;
                case HelloKind:
                    message.IpAddress = sender.Address.ToString();
                    message.LastSeen = DateTime.UtcNow;
                    lock (m_components)
                    {
                        m_components[message.InstanceId] = message;
                    }
                    ComponentsChanged?.Invoke(this, EventArgs.Empty);
                    break;
                case ByeKind:
                    bool removed;
                    lock (m_components)
                    {
                        removed = m_components.Remove(message.InstanceId);
                    }
                    if (removed)
                    {
                        ComponentsChanged?.Invoke(this, EventArgs.Empty);
                    }
                    break;
            }
        }
    }
}
