/*
 * Tracks the servers found by network discovery as a list of connection records, and keeps each
 * record's discovery, authentication and version details current. When the network database
 * reports that discovery is complete, the list of name service endpoints is replaced and
 * connection records are added, kept or dropped to match it. Each server is then queried over TCP
 * for its name, model, software version and protocol version. Updates from the authentication
 * client set each record's status and index, and can switch the app's network mode. Records are
 * guarded by one lock and handed out only as copies, through a ConnectionsChanged event raised
 * from a queued task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Options;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>
    /// Created lazily through Instance. The private constructor subscribes to both event sources,
    /// so no updates arrive until something first reads Instance.
    /// </summary>
    public class ConnectivityDiscovery
    {
        /// <summary>
        /// Guards _connectionArray. The lock is taken again by CopyConnections and
        /// CallConnectionsChanged while already held, which works because Monitor locks are
        /// re-entrant.
        /// </summary>
        private readonly object _connectionsLock = new object();
        /// <summary>
        /// Not readonly because UpdateConnections swaps in a whole new list. Readers must take
        /// _connectionsLock and should work on CopyConnections output rather than the live records.
        /// </summary>
        private List<ServerConnectionData> _connectionArray;

        /// <summary>
        /// Locked on itself. UpdateConnections takes this lock only while already holding
        /// _connectionsLock, and no code takes them in the other order.
        /// </summary>
        private readonly List<Uri> _serviceEndpointList = new List<Uri>();
        private readonly PcActionQueue _callConnectionsChangedQueue;

        private ConnectivityDiscovery() 
        {
            _connectionArray = new List<ServerConnectionData>();

            // TraceLog is used here even though it is declared further down. This works because
            // static initializers run in textual order, and the Lazy in _instance only builds the
            // object when Instance is first read.
            _callConnectionsChangedQueue = new PcActionQueue("ConnectivityDiscovery.CallConnectionsChanged", TraceLog, ThreadPriority.Normal);

            NetworkDatabase.Instance.DiscoveryComplete += OnDiscoveryComplete;
            NetworkAuthenticationClient.Instance.ClientsUpdated += OnAuthenticationClientsUpdated;

            RegisterCommands();
        }
 
        private static readonly SeverityTraceSource TraceLog = new SeverityTraceSource("ConnectivityDiscovery", SourceLevels.Warning);

        private static readonly Lazy<ConnectivityDiscovery> _instance = new Lazy<ConnectivityDiscovery>(() => new ConnectivityDiscovery());
        public static ConnectivityDiscovery Instance => _instance.Value;
        
        public event EventHandler<ConnectionListEventArgs> ConnectionsChanged;

        /// <summary>
        /// Returns deep copies built with the copy constructor, so callers can read or change the
        /// result after the lock is released without touching the stored records.
        /// </summary>
        private List<ServerConnectionData> CopyConnections()
        {
            lock (_connectionsLock)
            {
                return _connectionArray.Select(cd => new ServerConnectionData(cd)).ToList();
            }
        }

        private void ShowDiscovered()
        {
            ShowDiscoveredServices();
            ShowDiscoveredConnections();
        }

        public void ShowDiscoveredConnections()
        {
            Console.WriteLine("Discovered Servers:");
            // Iterates a copy so the connection lock is not held while writing to the console.
            foreach (ServerConnectionData serverConnection in CopyConnections())
            {
                serverConnection.Show("    ");
                Console.WriteLine();
            }
        }

        public void ShowDiscoveredServices()
        {
            Console.WriteLine("Discovered Services:");
            lock (_serviceEndpointList)
            {
                foreach (Uri serviceEndpoint in _serviceEndpointList)
                {
                    Console.WriteLine($"{serviceEndpoint}");
                }
            }
        }

        /// <summary>
        /// Removes the record by List.Remove equality and raises ConnectionsChanged only when
        /// something was actually removed. Passing an unknown record returns false and raises no
        /// event.
        /// </summary>
        public bool RemoveConnection(ServerConnectionData connection)
        {
            TraceLog.TraceEvent(TraceEventType.Information, 0, $"RemoveConnection: called with '{connection.EndpointMachineName}' {connection.ServerStatus} {connection.DiscoveryStatus}" );
            lock (_connectionsLock)
            {
                bool res = _connectionArray.Remove(connection);

                if (res)
                {
                    CallConnectionsChanged();
                }

                return res;
            }
        }

        /// <summary>
        /// The caller must already hold _connectionsLock, because this reads the live list
        /// directly. Only the first record whose IP address matches is updated.
        /// </summary>
        private void UpdateConnectionForClient(AuthenticatingClientInformation authenticatingClientInfo)
        {
            ServerConnectionData connectionFound = _connectionArray.Find( (conn) => { return conn.EndPointIpAddress == authenticatingClientInfo.IpAddress; });

            if (connectionFound != null)
            {
                TraceLog.TraceEvent(TraceEventType.Information, 0, $"Updating server {connectionFound.EndPointIpAddress} for client '{authenticatingClientInfo.IpAddress}-{authenticatingClientInfo.ComponentType}'");


                // No key means authentication is not complete, so the record's compatibility and
                // awaiting-discovery state is re-evaluated as disconnected first.
                if (!authenticatingClientInfo.Key.HasValue)
                {
                    ServerDisplayFilter.CheckForAndSetVersionCompatibilityDisconnecedAndAwaitingDiscovery(connectionFound, GetComponentTypeToLookFor(), true );
                }

                // These assignments run in order and later ones win. For example,
                // PasswordRequired, GotValidPassword and a key together give LocalAuthenticated.
                // If OtherEndKnowsAboutUs is false, the result is
                // ConnectedButHasNotProcessedOurConnection whatever the other flags say.
                if (authenticatingClientInfo.PasswordRequired)
                    connectionFound.ServerStatus = ServerConnectionStatus.NotAuthenticated;

                if (authenticatingClientInfo.GotValidPassword)
                    connectionFound.ServerStatus = ServerConnectionStatus.LocalAuthenticating;

                if (authenticatingClientInfo.Key.HasValue)
                    connectionFound.ServerStatus = ServerConnectionStatus.LocalAuthenticated;

                if (!authenticatingClientInfo.OtherEndKnowsAboutUs)
                    connectionFound.ServerStatus = ServerConnectionStatus.ConnectedButHasNotProcessedOurConnection;            

                connectionFound.Index = authenticatingClientInfo.ConnectionIndex;

                TraceLog.TraceEvent(TraceEventType.Information, 0, $"Server status for {authenticatingClientInfo.IpAddress}-{authenticatingClientInfo.ComponentType} is now {connectionFound.ServerStatus}");
                
            }
            else
            {
                TraceLog.TraceEvent(TraceEventType.Warning, 0, "OnAuthenticatingClientsUpdated: Could not find connection with EndPointIpAddress " + authenticatingClientInfo.IpAddress);
            }
        }
        
        /// <summary>
        /// The caller must hold _connectionsLock. Each record's stored type string is checked
        /// against the authentication client's live connections, and the result drives the app-wide
        /// network mode.
        /// </summary>
        private void UpdateNetworkAuthenticationClientStatus( NetworkAuthenticationClient networkAuthenticationClient)
        {
            foreach (ServerConnectionData connection in _connectionArray)
            {
                NetworkComponentType componentType;
                // The string can be the fallback text set in CreateConnectionData when the
                // database had no type. That text fails to parse, and the record is then only
                // logged below.
                if (Enum.TryParse(connection.EndpointNetworkComponentType, out componentType))
                {
                    if (!networkAuthenticationClient.ConnectedAndAuthenticating(connection.EndPointIpAddress, componentType))
                    {
                        // Leaving remote mode applies only to a remote server that was fully
                        // authenticated. A local endpoint, or one that never reached
                        // LocalAuthenticated, just has its state reset below.
                        if (!connection.IsLocal)
                        {
                            if (connection.ServerStatus == ServerConnectionStatus.LocalAuthenticated)
                            {
                                TraceLog.TraceEvent(TraceEventType.Warning, 0, "Now disconnected from server " + connection.EndPointIpAddress);
                                Singleton<Connectivity>.Instance.NetworkMode.DisconnectFromRemoteMode();
                            }
                        }

                        ServerDisplayFilter.CheckForAndSetVersionCompatibilityDisconnecedAndAwaitingDiscovery(connection, GetComponentTypeToLookFor(), true );

                        // Clearing the index stops the else branch from re-entering remote mode
                        // for this server on a later update.
                        connection.Index = null;
                    }
                    else 
                    {
                        if (connection.Index != null)
                        {
                            if (!connection.IsLocal)
                            {
                                // A record with an index is re-asserted as the remote target on
                                // every update, unless the app is in Local mode.
                                if (Singleton<Connectivity>.Instance.NetworkMode.AppMode != AppNetworkMode.Local)
                                {
                                    TraceLog.TraceEvent(TraceEventType.Information, 0, $"Marking Server at {connection.EndPointIpAddress} as remotely connected to with index {connection.Index.Value}");

                                    Singleton<Connectivity>.Instance.NetworkMode.SetRemoteModeWithIndex(connection.Index);
                                }
                            }
                        }
                    }
                }
                else
                {
                    TraceLog.TraceEvent(TraceEventType.Warning, 0, "UpdateNetworkAuthenticationClientStatus: Could not parse network component type \"" + connection.EndpointNetworkComponentType + "\" for client [" + connection.EndPointIpAddress + "]");
                }
            }
        }
        
        /// <summary>
        /// Applies every client entry, then reconciles all records with the sender's live state,
        /// all under one lock. ConnectionsChanged is raised afterwards, outside the lock, even when
        /// nothing changed.
        /// </summary>
        private void OnAuthenticationClientsUpdated(object sender, AuthenticationClientsUpdatedEventArgs e)
        {
            lock (_connectionsLock)
            {
                foreach (AuthenticatingClientInformation authenticatingClientInfo in e.ClientInformation)
                {
                    UpdateConnectionForClient(authenticatingClientInfo);
                }

                // The reconcile step needs the sender itself, so it is skipped if the event comes
                // from another sender type.
                if (sender is NetworkAuthenticationClient networkAuthenticationClient)
                {
                    UpdateNetworkAuthenticationClientStatus(networkAuthenticationClient);
                }
            }

            CallConnectionsChanged();
        }
        
        /// <summary>
        /// The record passed in is a copy, so the live record is found again by Address. Fields are
        /// written only when at least one of the six differs, and the true result lets the caller
        /// avoid a redundant ConnectionsChanged.
        /// </summary>
        private bool UpdateConnectionWithNameServiceDetails(ServerConnectionData connection, NameServiceDetails nameServiceDetails)
        {
            bool updated = false;

            lock (_connectionsLock)
            {
                ServerConnectionData connectionFound = _connectionArray.Find((conn) => { return conn.Address == connection.Address; });
                if (connectionFound != null)
                {
                    if(connectionFound.EndpointUserName != nameServiceDetails.UserName ||
                       connectionFound.ServerModel != nameServiceDetails.ServerModel ||
                       connectionFound.ControlSoftwareVersion != nameServiceDetails.SoftwareVersion ||
                       connectionFound.ConnectionProtocolMajorVer != nameServiceDetails.ConnectionProtocolMajorVer ||
                       connectionFound.ConnectionProtocolMinorVer != nameServiceDetails.ConnectionProtocolMinorVer ||
                       connectionFound.HideFromUser != nameServiceDetails.HideFromUser)
                    {
                        connectionFound.EndpointUserName = nameServiceDetails.UserName;
                        connectionFound.ServerModel = nameServiceDetails.ServerModel;
                        connectionFound.ControlSoftwareVersion = nameServiceDetails.SoftwareVersion;
                        connectionFound.ConnectionProtocolMajorVer = nameServiceDetails.ConnectionProtocolMajorVer;
                        connectionFound.ConnectionProtocolMinorVer = nameServiceDetails.ConnectionProtocolMinorVer;
                        connectionFound.HideFromUser = nameServiceDetails.HideFromUser;

                        // The version or protocol may have changed, so compatibility is
                        // re-checked, this time not as disconnected.
                        ServerDisplayFilter.CheckForAndSetVersionCompatibilityDisconnecedAndAwaitingDiscovery(connectionFound, GetComponentTypeToLookFor(), false );

                        updated = true;
                    }
                }
                else
                {
                    TraceLog.TraceEvent(TraceEventType.Information, 0, "UpdateConnectionWithNameServiceDetails: Failed to find connection with address \"" + connection.Address + "\"" );
                }
            }

            return updated;
        }
        
        /// <summary>
        /// Finds records in a snapshot so that the slow network calls below run without holding
        /// _connectionsLock. Only the changed fields are written back under the lock.
        /// </summary>
        private void UpdateDetailsUsingServerNameService(IEnumerable<Uri> addressesList)
        {
            try
            {
                List<ServerConnectionData> connections = CopyConnections();
                bool updated = false;

                foreach (Uri endPointAddress in addressesList)
                {
                    string ipAddress = endPointAddress.Host;

                    // Hosts that are not legal IPv4 adapter addresses, such as host names, are
                    // logged and skipped.
                    if (IpAddressUtils.IsLegalAdapterIpv4Address(ipAddress))
                    {
                        ServerConnectionData connection = connections.Find((conn) => { return conn.EndPointIpAddress == ipAddress; });

                        if (connection != null)
                        {
                            // When the server cannot be reached, the details returned are
                            // defaults: empty strings and protocol 0.0. These are not written over
                            // the stored values; only details fully read from the server are used.
                            NameServiceDetails nameServiceDetails = GetDetailsUsingServerNameService(endPointAddress);
                            if (nameServiceDetails.GotDetails && UpdateConnectionWithNameServiceDetails(connection, nameServiceDetails))
                                updated = true;
                        }
                        else
                        {
                            // Occurs when an endpoint has no record, for example if a concurrent
                            // update removed it after the snapshot was taken.
                            TraceLog.TraceEvent(TraceEventType.Error, 0, $"UpdateDetailsUsingServerNameService: Could not find connection with IP address {ipAddress}");
                        }
                    }
                    else
                    {
                        TraceLog.TraceEvent(TraceEventType.Error, 0, $"UpdateDetailsUsingServerNameService: Got invalid IP address {ipAddress} as host part of {endPointAddress}");
                    }
                }

                if (updated)
                    CallConnectionsChanged();
            }
            catch (Exception exp)
            {
                TraceLog.TraceEvent(TraceEventType.Error, 0, $"Exception when updating connections using ServerNameService: {exp}" );
            }
        }

        /// <summary>
        /// A RemoteOperatorInterface looks for RemotedRemoteOperatorInterface servers and a
        /// Pathfinder looks for ManagedInterface. Any other local type logs an error and falls back
        /// to ManagedInterface.
        /// </summary>
        private NetworkComponentType GetComponentTypeToLookFor()
        {
            NetworkComponentType networkComponentTypeToLookFor = NetworkComponentType.ManagedInterface;

            if (NetworkDatabase.Instance.ComponentType == NetworkComponentType.RemoteOperatorInterface)
                networkComponentTypeToLookFor = NetworkComponentType.RemotedRemoteOperatorInterface;
            else
            {
                if (NetworkDatabase.Instance.ComponentType == NetworkComponentType.Pathfinder)
                    networkComponentTypeToLookFor = NetworkComponentType.ManagedInterface;
                else
                {
                    TraceLog.TraceEvent(TraceEventType.Error, 0, "Could not determine the component type to search for!" );
                }
            }

            return networkComponentTypeToLookFor;
        }

        /// <summary>
        /// Order matters here. UpdateServiceEndpoints creates records for new endpoints first, and
        /// without it the detail pass would find no record for a newly discovered IP and log an
        /// error instead.
        /// </summary>
        private void OnDiscoveryComplete(object sender, DiscoveryCompleteEventArgs e)
        {
            List<Uri> addressesList = NetworkDatabase.Instance.GetAllEndpointsOfTypeAndSchemeForComponent(typeof(IServerNameService).ToString(), 
                                            Uri.UriSchemeNetTcp, GetComponentTypeToLookFor());
            UpdateServiceEndpoints(addressesList);
            UpdateDetailsUsingServerNameService(addressesList);
        }
        
        /// <summary>
        /// Opens a short-lived TCP client for one endpoint. The returned object always has non-null
        /// strings, and GotDetails is true only if every call below succeeded.
        /// </summary>
        private NameServiceDetails GetDetailsUsingServerNameService(Uri endpointUri)
        {
            var nameServiceDetails = new NameServiceDetails();
            SimplexManagedClient<IServerNameService> serverNameServiceClient = new SimplexManagedClient<IServerNameService>( endpointUri, false, new[] { DefaultBindings.MakeDefaultTcpBinding() } );

            if (serverNameServiceClient.ConnectedOk)
            {
                try
                {
                    // All calls are made under the client's lock so they run as one sequence on
                    // this client.
                    lock (serverNameServiceClient.ClientLock)
                    {
                        nameServiceDetails.UserName = serverNameServiceClient.Client.GetName();
                        nameServiceDetails.ServerModel = serverNameServiceClient.Client.GetModel();
                        // Trims spaces and line breaks so the version compares cleanly with the
                        // stored value in UpdateConnectionWithNameServiceDetails.
                        nameServiceDetails.SoftwareVersion = serverNameServiceClient.Client.GetControlSoftwareVersion().Trim(new[] { ' ', '\n', '\r' } );

                        bool isVersion_0_0_Embedded = false;
                        // On the live family, a version string containing "Control Software: 3.0"
                        // or "Control Software: 2." is treated as protocol 0.0, and the protocol
                        // getters are not called. For example, "Control Software: 2.5" gives 0.0.
                        if (Options.Options.IsLiveFamily)
                        {
                            if ((nameServiceDetails.SoftwareVersion.Contains("Control Software: 3.0"))||
                                (nameServiceDetails.SoftwareVersion.Contains("Control Software: 2.")))
                                isVersion_0_0_Embedded = true;
                        }

                        if (isVersion_0_0_Embedded)
                        {
                            nameServiceDetails.ConnectionProtocolMajorVer = 0;
                            nameServiceDetails.ConnectionProtocolMinorVer = 0;
                        }
                        else
                        {
                            nameServiceDetails.ConnectionProtocolMajorVer = serverNameServiceClient.Client.GetConnectionProtcolMajorVersion();
                            nameServiceDetails.ConnectionProtocolMinorVer = serverNameServiceClient.Client.GetConnectionProtcolMinorVersion();
                        }

                        // HideFromUser is asked for only at protocol major 3 or above. Below that
                        // it stays false, so a 0.0 server is always shown.
                        if (nameServiceDetails.ConnectionProtocolMajorVer >= 3)
                        {
                            nameServiceDetails.HideFromUser = serverNameServiceClient.Client.GetHideFromUser();
                        }

                        // Set last, so an exception thrown by any earlier call leaves it false and
                        // the caller discards the partial details.
                        nameServiceDetails.GotDetails = true;
                    }
                }

                catch (Exception exp)
                {
                    TraceLog.TraceEvent(TraceEventType.Information, 0, $"GetDetailsUsingServerNameService: Exception when trying to update details {exp}" );
                    // A getter may have returned null before the failure, so both strings are
                    // reset to "" to keep the logging and comparisons null-free.
                    if (nameServiceDetails.UserName == null)
                        nameServiceDetails.UserName = "";
                    if (nameServiceDetails.SoftwareVersion == null)
                        nameServiceDetails.SoftwareVersion = "";
                }
                finally
                {
                    TraceLog.TraceEvent(TraceEventType.Information, 0, $"GetDetailsUsingServerNameService: called address \"{endpointUri}\" and got details [{nameServiceDetails}]");
                    if (!nameServiceDetails.GotDetails)
                    {
                        TraceLog.TraceEvent(TraceEventType.Information, 0, $"GetDetailsUsingServerNameService: Error during execution of IServerNameService call to address \"{endpointUri}\"");
                    }
                    // The client is closed on both success and failure paths, and also when the
                    // connection was never made.
                    serverNameServiceClient.Close();
                }
            }
            else
            {
                TraceLog.TraceEvent(TraceEventType.Information, 0, $"GetDetailsUsingServerNameService: Could not contact address \"{endpointUri}\"");
                serverNameServiceClient.Close();
            }

            return nameServiceDetails;
        }

        /// <summary>
        /// Replaces the endpoint list wholesale, then reconciles. An empty input makes every stored
        /// record a candidate for removal.
        /// </summary>
        private void UpdateServiceEndpoints(IEnumerable<Uri> newServiceEndPointList)
        {
            lock (_serviceEndpointList)
            {
                _serviceEndpointList.Clear();
                _serviceEndpointList.AddRange(newServiceEndPointList);
            }
            
            UpdateConnections();
        }
        
        /// <summary>
        /// Builds a new record list from a copy and installs it in one assignment. Example: stored
        /// A (connected, Undiscovered) and B (not connected), with services [A, C]. B is removed, C
        /// is added as Discovered, and A is set back to Discovered.
        /// </summary>
        private void UpdateConnections()
        {
            lock (_connectionsLock)
            {
                List<ServerConnectionData> connections = CopyConnections();
                List<ServerConnectionData> connectionsRemoved;
                IEnumerable<Uri> connectionsAdded;
                IEnumerable<ServerConnectionData> connectionsToRediscovery;

                lock (_serviceEndpointList)
                {
                    List<Uri> services = _serviceEndpointList.ToList();

                    if (TraceLog.Switch.ShouldTrace(TraceEventType.Information))
                    {
                        services.ForEach((ep) => { TraceLog.TraceEvent(TraceEventType.Information, 0, "UpdateConnections: Service endpoint: " + ep.AbsoluteUri); });
                    }

                    // Records whose address is absent from the service list. Matching uses the
                    // exact AbsoluteUri string.
                    connectionsRemoved = connections.Where(conn => !services.Exists(sep => sep.AbsoluteUri == conn.Address)).ToList();
                    // SkipWhile drops leading services that already have a record and yields
                    // everything from the first unmatched one onward. The Any check in the add
                    // loop stops those later entries from being added twice.
                    connectionsAdded = services.SkipWhile(address => connections.Exists(conn => conn.Address == address.AbsoluteUri)).ToList();
                    // Records still advertised but marked Undiscovered, usually because an earlier
                    // pass had found them missing.
                    connectionsToRediscovery = connections.Where(conn => services.Exists(sep => sep.AbsoluteUri == conn.Address && conn.DiscoveryStatus == ServerDiscoveryStatus.Undiscovered)).ToList();
                }

                foreach (ServerConnectionData cd in connectionsRemoved)
                {
                    cd.DiscoveryStatus = ServerDiscoveryStatus.Undiscovered;
                    // A connected server keeps its record, marked Undiscovered, so an active
                    // session is not dropped just because discovery missed it.
                    if (!cd.ServerStatus.IsConnected())
                    {
                        TraceLog.TraceEvent(TraceEventType.Information, 0, "UpdateConnections: Removing: " + cd.Address + ".");
                        connections.Remove(cd);
                    }
                    else
                    {
                        TraceLog.TraceEvent(TraceEventType.Warning, 0, "UpdateConnections: Connected server " + cd.Address + " has missing discovery info.");
                    }
                }

                foreach (Uri address in connectionsAdded)
                {
                    if (!connections.Any(conn => conn.Address.Equals(address.AbsoluteUri)))
                    {
                        TraceLog.TraceEvent(TraceEventType.Information, 0, "UpdateConnections: Discovered: " + address.AbsoluteUri + ".");
                        connections.Add(CreateConnectionData(address));
                    }
                }

                foreach (ServerConnectionData cd in connectionsToRediscovery)
                {
                    TraceLog.TraceEvent(TraceEventType.Information, 0, "UpdateConnections: Rediscovered: " + cd.Address + ".");
                    cd.DiscoveryStatus = ServerDiscoveryStatus.Discovered;
                }

                if (connectionsRemoved.Any() || connectionsAdded.Any() || connectionsToRediscovery.Any())
                {
                    TraceLog.TraceEvent(TraceEventType.Information, 0, $"UpdateConnections: added={connectionsAdded.Count()} removed={connectionsRemoved.Count()} changed={connectionsToRediscovery.Count()}");
                }

                // Every record, old or new, is re-evaluated against the current component type
                // before the list is installed.
                foreach (ServerConnectionData cd in connections)
                {
                    ServerDisplayFilter.CheckForAndSetVersionCompatibilityDisconnecedAndAwaitingDiscovery(cd, GetComponentTypeToLookFor(), false);
                }

                // The live records are replaced by the copies, so references obtained before this
                // call no longer belong to the stored list.
                _connectionArray = connections;
            }

            CallConnectionsChanged();
        }

        /// <summary>
        /// Takes a snapshot now and defers the handler calls to the queue, so handlers see the
        /// state as of this call and not a later one.
        /// </summary>
        private void CallConnectionsChanged()
        {
            List<ServerConnectionData> connectionsCopy = CopyConnections();
            _callConnectionsChangedQueue.EnqueueTask(() =>
            {
                try
                {
                    if (TraceLog.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
                        connectionsCopy.ForEach((data) => { TraceLog.TraceEvent(TraceEventType.Verbose, 0, $"ConnChange for {data}"); });
                    }

                    List<EndpointConnectionData> connections = new List<EndpointConnectionData>();
                    // Each run builds fresh copies, so one subscriber changing its list cannot
                    // affect the snapshot or the stored records.
                    connectionsCopy.ForEach(delegate (ServerConnectionData conn)
                    {
                        connections.Add(new ServerConnectionData(conn));
                    });

                    ConnectionsChanged?.Invoke(this, new ConnectionListEventArgs(connections));
                }
                catch (Exception ex)
                {
                    TraceLog.TraceEvent(TraceEventType.Error, 0, $"CallConnectionsChanged: Got exception {ex}");
                    // Exceptions from subscribers are logged. They are rethrown from the queued
                    // task only when the process is set to end on unhandled exceptions.
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        throw;
                }
            });
        }

        /// <summary>
        /// New records start Discovered, with component type NotSet and the machine name held in
        /// the database. IsLocal is worked out from the URI host.
        /// </summary>
        private ServerConnectionData CreateConnectionData(Uri endPointAddress)
        {
            ServerConnectionData connData = new ServerConnectionData(ComponentType.NotSet, NetworkDatabase.Instance.GetMachineName(endPointAddress.Host));

            connData.EndPointIpAddress = endPointAddress.Host;
            connData.Address = endPointAddress.AbsoluteUri;
            connData.DiscoveryStatus = ServerDiscoveryStatus.Discovered;

            connData.IsLocal = HostNetworkInfo.IsLocalHost(endPointAddress.Host);

            NetworkComponentType? networkComponentType = NetworkDatabase.Instance.GetNetworkComponentTypeForEndpoint("IServerNameService", endPointAddress);
            if (networkComponentType != null)
            {
                connData.EndpointNetworkComponentType = networkComponentType.Value.ToString();
            }
            else
            {
                // This text is not a valid enum name, so UpdateNetworkAuthenticationClientStatus
                // logs the record and skips it.
                connData.EndpointNetworkComponentType = "Failed to find in Network Database.";
            }

            return connData;
        }

        private void RegisterCommands()
        {
            var discovery = new CmdLevel("Discovery", "Connectivity discovery commands.");
            discovery.AddCmd(new Cmd("Show", "Show discovered services/servers", ShowDiscovered));
            // Nests a "Discovery" level under the shared "Connectivity" level, which is created if
            // it is missing. Its "Show" command prints the services and then the servers.
            Singleton<Interp>.Instance.FindOrAddLevel("Connectivity", "Connectivity commands.").AddCmd(discovery);
        }

        /// <summary>
        /// Holds one server's reply. The strings default to "" and GotDetails stays false until
        /// every query has succeeded.
        /// </summary>
        private class NameServiceDetails
        {
            public NameServiceDetails()
            {
                UserName = "";
                SoftwareVersion = "";
            }

            public string UserName { get; set; }

            public Model ServerModel { get; set; }

            public string SoftwareVersion { get; set; }

            public int ConnectionProtocolMajorVer { get; set; }

            public int ConnectionProtocolMinorVer { get; set; }

            public bool HideFromUser { get; set; }

            public bool GotDetails { get; set; }

            public override string ToString()
            {
                return $"Model[{ServerModel}] UserName[{UserName}] SoftVer[{SoftwareVersion}] Protocol[{ConnectionProtocolMajorVer}.{ConnectionProtocolMinorVer}]";
            }
        }
    }
}
