using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.AssignerInterface;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.AssignerService
{
    /// <summary>
    /// Class to implement the assigner WCF service
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, AddressFilterMode = AddressFilterMode.Any,
        ConcurrencyMode = ConcurrencyMode.Single, MaxItemsInObjectGraph = int.MaxValue)]
    public class AssignerService : KeepAliveService, IAssignerService
    {
        #region Private Classes
        private class ServerDiagnostics
        {
            public string ServerMacAddress { get; set; }

            public bool ServerMacAddressValid { get; set; }

            public string ServerMachineName { get; set; }

            public int ServerInstanceId { get; set; }

            public void Show(string preamble)
            {
                Console.WriteLine("{0}Server MAC Address {1}", preamble, ServerMacAddress);
                Console.WriteLine("{0}Server MAC Address Valid {1}", preamble, ServerMacAddressValid);
                Console.WriteLine("{0}Server Machine Name {1}", preamble, ServerMachineName);
                Console.WriteLine("{0}Server Instance ID {1}", preamble, ServerInstanceId);
            }
        }
        #endregion

        #region Private Methds and Fields
        // timer for assigner keep alives
        private Timer keepAliveTimer;                             

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("AssignerService", System.Diagnostics.SourceLevels.Warning);

        // version of the assigner service interface
        private const int serviceVersion = 5;   
        // Random number generator (for instance IDs)
        private static readonly Random randomGenerator = new Random();
        // interval between checks of the connected clients
        private const int clientCheckIntervalMs = 3000;
        private const int longIntervalMs = 30000;
        // A missing client will timeout after 120s
        private const int defaultClientTimeoutMs = 120000;             

        // this is sent to client when they connect to this service
        private const string connectedMessage = "Now connected to server";
        // this is sent to client when they disconnect to this service
        private const string disconnectingMessage = "Disconnecting from server";
        // this is sent to client when an update fails
        private const string updateErrorMessage = "Error during update from server";

        // lock for the keep alive timer.
        readonly object keepAliveLock = new object();
        // keep alive timeouts.
        readonly TimeSpan keepAliveStartDelay = TimeSpan.FromSeconds(10);
        readonly TimeSpan keepAliveInterval = TimeSpan.FromSeconds(2);

        // Used to keep track of our clients
        private readonly Dictionary<int, ClientConnectionData> clientConnections =
            new Dictionary<int, ClientConnectionData>();

        // list of subscribers (normally just our 1 manager)
        private readonly Dictionary<int, AssignerServiceSubscriberInfo> subscribers =
            new Dictionary<int, AssignerServiceSubscriberInfo>();

        // lock for thread safety.
        readonly object connectionLock = new object();

        private EventHandler<ConnectionEventArgs> connectionChanged;

        // determines whether display info is sent to the subscribers.
        private bool allowDisplay = true;

        // The assigner served by this service
        private readonly ISupportsAssignerService assigner;

        // Action queue to process assigner call from our display subscribers.
        readonly PcActionQueue replyQueue = new PcActionQueue("Assigner Service Reply Queue", traceSource);

        // Assigner's connection change queue, to which connection change events are queue up.
        readonly PcActionQueue connectionChangeQueue = new PcActionQueue("Assigner Service Connection Change Queue", traceSource);
        private readonly ServerDiagnostics serverDiagnostics;

        // Client timeout set through diagnostics (0 means use the default).
        private int clientTimeoutOverrideMs;

        // used to verify client idea of the server's instance ID...
        public int ServerInstanceId => serverDiagnostics.ServerInstanceId;

        #endregion

        private const int defaultWarnThresholdMs = 20;

        private const int subscriptionWarnThresholdMs = 100;

        private AssignerService() { }

        // constructor
        public AssignerService(ISupportsAssignerService assigner, ComponentType type)
        {
            this.assigner = assigner;

            // Create diagnostics object
            serverDiagnostics = new ServerDiagnostics
            {
                ServerMachineName = ProcessUtil.MachineName,
                ServerInstanceId = randomGenerator.Next(),
                ServerMacAddress = "00bad0add000"
            };

            // SetupNicAdapter only hooks HwSettingsChanged. Until that event fires, the MAC
            // address stays at the placeholder and ServerMacAddressValid stays false.
            SetupNicAdapter(type);  // Setup NIC adapter
            StartClientChecker(); // Setup client monitor
            SetupDiagnostics(); // Setup diagnostics interface
            // The keep-alive timer starts last, after the diagnostics are registered. Its first
            // tick comes after keepAliveStartDelay (10s).
            StartKeepAlive();
        }

        public event EventHandler<ConnectionEventArgs> ConnectionChanged
        {
            add
            {
                EventHandler<ConnectionEventArgs> temp;
                EventHandler<ConnectionEventArgs> orig = connectionChanged;
                do
                {
                    temp = orig;
                    // Lock-free add: if another thread changed the delegate between the read and
                    // the exchange, CompareExchange returns the newer value and the loop retries
                    // with it, so no concurrent subscription is lost.
                    orig = Interlocked.CompareExchange(ref connectionChanged, (EventHandler<ConnectionEventArgs>)Delegate.Combine(temp, value), temp);
                } while (orig != temp);
            }
            remove
            {
                EventHandler<ConnectionEventArgs> temp;
                EventHandler<ConnectionEventArgs> orig = connectionChanged;
                do
                {
                    temp = orig;
                    // Same retry loop as add. Delegate.Remove on a handler that is not present
                    // returns the list unchanged, so removing an unknown handler is harmless.
                    orig = Interlocked.CompareExchange(ref connectionChanged, (EventHandler<ConnectionEventArgs>)Delegate.Remove(temp, value), temp);
                } while (orig != temp);
            }
        }

        # region IDuplexKeepAlive Implementation
        /// <summary>
        /// Start KeepAlive Timer
        /// </summary>
        private void StartKeepAlive()
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "StartKeepAlive: Starting keep alive timer for AssignerService.");
            lock (keepAliveLock)
            {
                // No infinite start and change with 0
                // Start the timer again when the send function has finished
                keepAliveTimer = new Timer(SendKeepAlive, null, keepAliveStartDelay, Timeout.InfiniteTimeSpan);
            }            
        }

        /// <summary>
        /// Thread safe copy of client list
        /// </summary>
        private Dictionary<int, ClientConnectionData> GetClientConnectionsCopy()
        {
            lock (connectionLock)
            {
                return new Dictionary<int, ClientConnectionData>(clientConnections);
            }
        }

        /// <summary>
        /// Send message to clients ensuring connection is alive
        /// </summary>
        /// <param name="state">Timer state (unused)</param>
        private void SendKeepAlive(object state)
        {
            if (LifetimeManagement.ApplicationHasBegunShuttingDown)
                return;

            try
            {
                ThreadManager.AddAndSetDebugName("AssignerService.SendKeepAlive");
                // The loop runs over a snapshot taken under connectionLock, so a connection added
                // or removed during the sends cannot invalidate the enumeration. A client removed
                // meanwhile may still get one last keep-alive.
                foreach (var connection in GetClientConnectionsCopy())
                {
                    // The per-client try means one broken callback channel only logs an error and
                    // the rest of the clients still get their keep-alive.
                    try
                    {
                        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "AssignerService: SendKeepAlive: Sending keep alive.");
                        var callback = connection.Value.ExecutionContext.GetCallbackChannel<IAssignerServiceCallback>();
                        // Only an Opened channel is called. Calling a channel that is closing or
                        // faulted would throw, and it would only be logged here.
                        if (((ICommunicationObject)callback).State == CommunicationState.Opened)
                        {
                            callback.OneWayKeepAlive("Keep alive from IAssignerService (on \"" + Singleton<HostNetworkInfo>.Instance.GetMainOrLoopbackIpAddress() + "\"");
                        }
                    }
                    catch (Exception p)
                    {
                        traceSource.TraceEvent(
                            System.Diagnostics.TraceEventType.Error, 0,
                            "[AssignerService: SendKeepAlive: Sending keep alive failed with: " + p.Message);
                    }
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"[AssignerService: SendKeepAlive: Unexpected exception: {e}");
            }
            finally
            {
                try
                {
                    // Reset Timer
                    if (!LifetimeManagement.ApplicationHasBegunShuttingDown)
                    {
                        lock (keepAliveLock)
                        {
                            // continue to check - see if we need to restart after starting the timeout period again.
                            keepAliveTimer?.Change(keepAliveInterval, Timeout.InfiniteTimeSpan);
                        }
                    }
                }
                catch (Exception p)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        $"[AssignerService: SendKeepAlive: Exception resetting timer {p}");
                }
                ThreadManager.ClearDebugName();
            }
        }
        #endregion

        #region Subscriber Lists
        /// <summary>
        /// Indicates whether managers or other UI services are subscribed.
        /// </summary>
        public bool HasSubscribers => subscribers.Count > 0;

        /// <summary>
        /// Thread safe get of a singles subscriber
        /// </summary>
        /// <param name="instanceId">ID of the subscriber for which to retrieve info</param>
        private AssignerServiceSubscriberInfo GetSubscriber(int instanceId)
        {
            AssignerServiceSubscriberInfo subscriberInfo;
            lock (subscribers)
            {
                subscribers.TryGetValue(instanceId, out subscriberInfo);
            }
            return subscriberInfo;
        }
        
        /// <summary>
        /// thread safe way to iterate through subscribers
        /// </summary>
        private IEnumerable<AssignerServiceSubscriberInfo> GetSubscribersCopy()
        {
            AssignerServiceSubscriberInfo[] copy;

            lock (subscribers)
            {
                copy = new AssignerServiceSubscriberInfo[subscribers.Values.Count];
                subscribers.Values.CopyTo(copy, 0);
            }
            return copy;
        }

        /// <summary>
        /// Add a new subscriber to the client connection list
        /// </summary>
        /// <param name="connectionData">Data sent by the subscriber.</param>
        /// <param name="serverLocation">Location info about the subscriber.</param>
        /// <param name="reason">For diagnostic use.</param>
        private void AddServiceAndAssignerSubscriber(ClientConnectionData connectionData, ServerLocation serverLocation, string reason)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "AddServiceAndAssignerSubscriber: called because: \"" + reason + "\" with " + $"{connectionData} channel session ID {OperationContext.Current.Channel.SessionId}");
            UpdateClientChannel(connectionData);
            try
            {
                var newSub = new AssignerServiceSubscriberInfo(OperationContext.Current, connectionData, serverLocation, this);
                lock (subscribers)
                {
                    //Give the subscriber to the assigner. We don't keep a direct reference; we will not be informed
                    //when the ClientSubscriberInfo changes (e.g. if and when HW settings change) so we must retrieve it every
                    //time we use it.
                    assigner.AddSubscriberInstance(newSub);

                    // remove existing subscriber for the client ID if there is one
                    if (subscribers.ContainsKey(newSub.ClientInstanceId))
                    {
                        subscribers[newSub.ClientInstanceId].PrepareSubscriberForRemoval();
                        subscribers[newSub.ClientInstanceId] = newSub;
                    }
                    else
                    {
                        subscribers.Add(newSub.ClientInstanceId, newSub);
                    }
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AddSubscriber: adding {0}-{1}", newSub.ConnectionData.EndpointType, newSub.ConnectionData.InstanceId);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AddSubscriber: exception {0}", p);
                // When the subscriber cannot be created, the connection is marked Disconnected,
                // and the next client-checker sweep removes it.
                connectionData.ClientStatus = ClientConnectionStatus.Disconnected;
            }
        }

        /// <summary>
        /// Return the subscriber associated with a given channel
        /// (Some clients have TWO subscribers, so that's why we need the channel ID).
        /// </summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        private AssignerServiceSubscriberInfo GetServiceSubscriberWithChannel(IContextChannel channel)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetServiceSubscriberWithChannel called with channel {0}", channel.SessionId);
            // Check in the sub lists
            AssignerServiceSubscriberInfo subscriberInfo = null;
            lock (subscribers)
            {
                foreach (var subscriberInfo2 in subscribers.Values)
                {
                    if (subscriberInfo2 != null && subscriberInfo2.Context.Channel == channel)
                    {
                        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetServiceSubscriberWithChannel got: {0}", subscriberInfo2);
                        subscriberInfo = subscriberInfo2;
                        break;
                    }
                }
            }

            return subscriberInfo;
        }

        /// <summary>
        /// Thread safe method to remove the subscriber from the list (e.g. disconnected from the network)
        /// also disconnect from all related services.
        /// </summary>
        /// <param name="connectionData">Additional information about the client.</param>
        /// <param name="reason">For traceability.</param>
        private void RemoveServiceAndAssignerSubscriberInfo(ClientConnectionData connectionData, string reason)
        {
            try
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "RemoveServiceAndAssignerSubscriberInfo called because \"" + reason + "\" connection data " + connectionData.DiagName());
                
                // disconnect from the assigner
                assigner.RemoveSubscriberInstance(connectionData.InstanceId);

                // make sure keep alive service will stop trying to send a keepalive
                lock (subscribers)
                {            
                    if (subscribers.ContainsKey(connectionData.InstanceId))
                    {
                        subscribers[connectionData.InstanceId].PrepareSubscriberForRemoval();
                        // preserve the last known ticks count.
                        connectionData.ContactTickCount = subscribers[connectionData.InstanceId].LastUpdateTicks;
                        // remove suscriber
                        subscribers.Remove(connectionData.InstanceId);
                    }
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RemoveClientSubscriberInfo exception: {0}", p.Message);
            }
        }
        #endregion

        #region Client Connection List
        /// <summary>
        /// Thread safe method to remove the client connection from the list...
        /// </summary>
        /// <param name="connectionData"></param>
        private void RemoveConnection(ClientConnectionData connectionData)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RemoveConnection: called for {0}", connectionData.DiagName());

            lock (connectionLock)
            {
                if (clientConnections.ContainsKey(connectionData.InstanceId))
                {
                    clientConnections.Remove(connectionData.InstanceId);
                }
                else
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RemoveConnection: cannot find connection for client {0}", connectionData.DiagName());
                }
            }
        }
        #endregion
        
        #region Event Handlers
        /// <summary>
        /// thread safe add client connection to the connection list
        /// </summary>
        /// <param name="connectionData">Client connection object to add</param>
        private void AddConnection(ClientConnectionData connectionData)
        {
            lock (connectionLock)
            {
                clientConnections.Add(connectionData.InstanceId, connectionData);
            }
        }

        /// <summary>
        /// Deal with channels going wrong
        /// Usual problem is the client hard reset.
        /// </summary>
        /// <param name="channel"></param>
        private void HandleChannelError(IContextChannel channel)
        {
            // The lock is held so that a sweep by CheckConnectedClients cannot remove the same
            // connection at the same moment. GetClientDataForChannel reads clientConnections
            // without a lock of its own and relies on this caller holding it.
            lock (connectionLock)
            {
                // disconnect the subscriber (e.g. when used as a service, a disconnection subscriber
                // is usually a manager  GUI.
                var subscriberInfo = GetServiceSubscriberWithChannel(channel);
                if (subscriberInfo != null)
                {
                    RemoveServiceAndAssignerSubscriberInfo(subscriberInfo.ConnectionData, "SubscriberError");
                }

                // we also disconnect from the client service (e.g. the connection as changed its status)
                // as the assigner is now dead to the client. The client can try and reconnect.

                var clientConnectionDataForChannel = GetClientDataForChannel(channel);

                if (clientConnectionDataForChannel != null)
                {
                    // inform all that the client is disconnecting (regardless of its true status).
                    clientConnectionDataForChannel.ClientStatus = ClientConnectionStatus.Disconnected;
                    // The status is set to Disconnected before closing, so the copy queued by
                    // CallClientConnectionChange reports the client as disconnected.
                    CloseChannel(clientConnectionDataForChannel);

                    // deregister this client from the client connection list
                    RemoveConnection(clientConnectionDataForChannel);

                    // update the client to ensure it knows how to manage the "damaged" connection to the assigner.
                    CallClientConnectionChange(clientConnectionDataForChannel);
                }

            }
        }

        /// <summary>
        /// Returns connection data for a client given its channel
        /// If more than one client connection matches, the first is returned.
        /// </summary>
        private ClientConnectionData GetClientDataForChannel(IContextChannel channel)
        {
            var newConns =
                clientConnections.Values.Where(connection => connection.Channel == channel).ToList();

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetClientDataForChannel : got {0} clientConnection(s)", newConns.Count);

            // if we have several connections
            return newConns.FirstOrDefault();
        }

        /// <summary>
        /// Called when the underlying channel faults.
        /// </summary>
        private void ChannelFaulted(object sender, EventArgs e)
        {
            var channel = (IContextChannel)sender;

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ChannelFaulted event fired for sessionId {0}", channel.SessionId);

            // The cleanup runs on the thread pool rather than on the WCF thread that raised the
            // event. HandleChannelError waits for connectionLock, which could otherwise block the
            // channel's own close or fault path.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("AssignerService.ChannelFaulted");
                    HandleChannelError(channel);
                }
                catch (Exception p)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ChannelFaulted: Got exception: {0}", p);
                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        // Rethrowing inside Task.Run does not reach any caller. The exception only
                        // ends up as the task's fault.
                        throw;
                    }
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// Called when the channel has been closed
        /// </summary>
        private void ChannelClosed(object sender, EventArgs e)
        {
            var channel = (IContextChannel)sender;

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ChannelClosed event fired for sessionId {0}", channel.SessionId);
            
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("AssignerService.ChannelClosed");
                    HandleChannelError(channel);
                }
                catch (Exception p)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ChannelClosed: Got exception: {0}", p);

                    if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    {
                        throw;
                    }
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }

        /// <summary>
        /// simple shutdown of the channel to a misbehaved client 
        /// </summary>
        private void CloseChannel(ClientConnectionData connectionData)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "CloseChannel called with connection: {0}", connectionData.DiagName());
            // Connections with no channel have nothing to close, and this also guards the Abort in
            // the catch below.
            if (connectionData.Channel == null)
            {
                return;
            }

            try
            {
                // The handlers are removed before Abort or BeginClose. Otherwise closing the
                // channel would raise Closed again and queue another HandleChannelError for a
                // connection already being removed.
                connectionData.Channel.Faulted -= ChannelFaulted;
                connectionData.Channel.Closed -= ChannelClosed;

                // A faulted channel cannot be closed gracefully, so it has to be aborted.
                if (connectionData.Channel.State == CommunicationState.Faulted)
                {
                    // if channel is faulted, abandon all hope...
                    connectionData.Channel.Abort();
                }
                else if (connectionData.Channel.State != CommunicationState.Closed)
                {
                    var channel = connectionData.Channel;
                    // this has hung before when the client is trying to connect
                    channel.BeginClose(new TimeSpan(0,0,5), delegate(IAsyncResult result)
                    {
                        try
                        {
                            channel.EndClose(result);
                        }
                        catch
                        {
                            channel.Abort();
                        }
                    }, null);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CloseChannel exception {0}", p);
                connectionData.Channel.Abort();
            }
        }
        #endregion

        #region Management of client connections

        /// <summary>
        /// Thread safe extraction of client connection for a given client's ID
        /// </summary>
        private ClientConnectionData GetClientConnection(int instanceId)
        {
            ClientConnectionData clientConnectionData;
            // This locks on the dictionary itself, not on connectionLock. The callers that matter
            // already hold connectionLock, but on its own this lock does not exclude writers that
            // use connectionLock.
            lock (clientConnections)
            {
                clientConnections.TryGetValue(instanceId, out clientConnectionData);
            }
            return clientConnectionData;
        }


        /// <summary>
        /// Create a new client connection object from from the client subscription.
        /// </summary>
        private ClientConnectionData AddNewClient(EndpointConnectionData clientDetails, int instanceId)
        {
            var clientConnection = new ClientConnectionData(clientDetails)
            {
                InstanceId = instanceId
            };

            AddConnection(clientConnection);

            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "AddNewClient: Added new client connection '{0}'", clientDetails);
            return clientConnection;
        }

        /// <summary>
        /// Returns true when the given operation context belongs to the session of the current call.
        /// </summary>
        private static bool IsCurrentSession(OperationContext context)
        {
            var current = OperationContext.Current;
            return context != null && current != null &&
                context.Channel.SessionId == current.Channel.SessionId;
        }

        /// <summary>
        /// Checks that the stored session for a client matches the session of the current call,
        /// tracing any mismatch.
        /// </summary>
        private void CheckSessionId(int instanceId)
        {
            var connection = GetClientConnection(instanceId);
            if (connection != null)
            {
                if (connection.ExecutionContext == null)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CheckSessionId: Stored OperationContext is null for client with InstanceID {0}", instanceId);
                    return;
                }
            
                if (connection.ExecutionContext.Channel.SessionId != OperationContext.Current.Channel.SessionId)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CheckSessionId: Session ID has changed for client with Instance ID {0}. Session was {1} now {2}",
                        instanceId, connection.ExecutionContext.Channel.SessionId, OperationContext.Current.Channel.SessionId);
                }
            }
            else
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CheckSessionId: Could not find data for client with InstanceID {0}", instanceId);
            }
        }

        /// <summary>
        /// Handle problems with the client's channel. Attach Faulted and Closed events to this function
        /// Subscribe transient channel handlers.
        /// </summary>
        /// <param name="connectionData">The connection whose channel to handle.</param>
        private void UpdateClientChannel(ClientConnectionData connectionData)
        {
            // The context and channel handlers are captured only once per connection. Later calls
            // leave the first session's callback channel in place, so the events are never hooked
            // twice.
            if (connectionData.ExecutionContext == null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateClientChannel client {0}-{1} status={2}", connectionData.InstanceId, connectionData.EndpointType, connectionData.ClientStatus);
                // Record it.
                connectionData.ExecutionContext = OperationContext.Current;

                // noew set up events for disconnection of client.
                connectionData.Channel.Faulted += ChannelFaulted;
                connectionData.Channel.Closed += ChannelClosed;
                //Since there is no event for disconnection, our client needs to monitor the connection
                //through the duplex keepAlives. Therefore we only call ConnectionChanged if something else
                //has changed.
            }
        }

        /// <summary>
        /// Client disconnection timeout in milliseconds.
        /// </summary>
        private int ClientTimeoutMs => clientTimeoutOverrideMs == 0 ? defaultClientTimeoutMs : clientTimeoutOverrideMs;

        /// <summary>
        /// Starts the background thread checking the connected clients.
        /// </summary>
        private void StartClientChecker()
        {
            var checkerThread = new Thread(CheckConnectedClients)
            {
                Name = "Assigner Service Client Checker",
                Priority = ThreadPriority.BelowNormal,
                IsBackground = true
            };
            ThreadManager.Add(checkerThread);
            checkerThread.Start();
        }

        /// <summary>
        /// Thread function to check whether any clients have timed out
        /// which may happen if the are switched off or their network connection fails.
        /// We want to do this on a simple thread rather than the action queue
        /// as we don't want our polling to get blocked behind other client actions.
        /// </summary>
        private void CheckConnectedClients()
        {
            ThreadManager.Add();
            
            while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
            {
                // Only check the clients every few seconds
                Thread.Sleep(clientCheckIntervalMs);
                
                try
                {
                    // Get thread safe copy
                    lock (connectionLock)
                    {
                        foreach (var client in clientConnections.Values.ToList())
                        {
                            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Checking client {0}", client);
                            
                            AssignerServiceSubscriberInfo subscriberInfo = GetSubscriber(client.InstanceId);
                            // Milliseconds since last contact. It is taken from the subscriber
                            // when one exists, otherwise from the connection's own tick count.
                            // Environment.TickCount wraps, but int subtraction still gives the
                            // right difference across the wrap as long as the gap is under about
                            // 24.8 days. Example: TickCount 5000 with LastUpdateTicks 2000 gives
                            // 3000ms.
                            int lastUpdate = subscriberInfo != null
                                ? Environment.TickCount - subscriberInfo.LastUpdateTicks
                                : Environment.TickCount - client.ContactTickCount;

                            // set to disconnected if the client has timed out.
                            if (lastUpdate > ClientTimeoutMs)
                            {
                                client.ClientStatus = ClientConnectionStatus.Disconnected;
                                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                                    "client {0} has not made contact for {1} ticks, removing from connections.",
                                    client.DiagName(), lastUpdate);
                            }

                            if (client.ClientStatus == ClientConnectionStatus.Disconnected ||
                                client.ClientStatus == ClientConnectionStatus.Stopped)
                            {                                
                                // keep track of whether the client was a subscriber to avoid calling branch functions twice
                                bool wasRegisteredWithBranch = false;
                                
                                // The subscribers lock is taken inside connectionLock.
                                // HandleChannelError and UpdateSubscription take the two locks in
                                // the same order, which keeps them from deadlocking each other.
                                lock (subscribers)
                                {
                                    if (subscribers.ContainsKey(client.InstanceId))
                                    {
                                        RemoveServiceAndAssignerSubscriberInfo(client, "CheckConnectedClients");
                                        wasRegisteredWithBranch = true;
                                    }
                                }

                                // The channel is closed before the connection is dropped from the
                                // list. CloseChannel unhooks the Faulted and Closed handlers
                                // first, so closing it here does not start a second removal
                                // through HandleChannelError.
                                CloseChannel(client);

                                RemoveConnection(client);

                                // The manager warning and the connection-change event are only
                                // raised for clients that still had a subscriber. A client already
                                // taken out by DisconnectClient set Stopped and raised its event
                                // there, so it is not reported a second time.
                                if (wasRegisteredWithBranch)
                                {
                                    if (client.EndpointType == ComponentType.AxpManager)
                                    {
                                        assigner.SendStatusMessage(new
                                            WarningMsgEventArgs("Disconnecting " + client.EndpointMachineName + " client"));
                                    }                                    
                                    CallClientConnectionChange(client);
                                }                                                                
                            }
                        }
                    }
                }
                catch (Exception p)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CheckConnectedClients: Encountered exception: {0}", p);
                }
            }
        }

        /// <summary>
        /// Update another client/subscriber that the a client connection has changed.
        /// </summary>
        /// <param name="connectionData">Connection that has changed.</param>
        private void CallClientConnectionChange(ClientConnectionData connectionData)
        {
            try
            {
                // take a copy of the connection passed in
                // as we don't control the iteration of the function called from the queue
                var updateClientData = new ClientConnectionData(connectionData);
                // Events are raised from connectionChangeQueue using a snapshot copy, so handlers
                // see the state at the moment of change even if the live connection is changed or
                // removed afterwards.
                connectionChangeQueue.EnqueueTask(delegate { ConnectionChangedAction(new ConnectionEventArgs(updateClientData)); });
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CallClientConnectionChange encountered exception: {0}", p);
            }
        }

        private void ConnectionChangedAction(ConnectionEventArgs args)
        {
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "ConnectionChangedAction with {0}:{1}",
                args.Connection.DiagName(), (args.Connection as ClientConnectionData)?.ClientStatus.ToString() ?? "Not client connection data!");
            
            // inform other connected subscribers (GUIs) that the client connection has changed...
            connectionChanged?.Invoke(this, args);
        }

        #endregion
        
        private void SetupNicAdapter(ComponentType type)
        {
            var adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.Lan);

            if (adapterConfig != null)
            {
                adapterConfig.HwSettingsChanged += OnHwSettingsChanged;
            }
            else
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "No LAN adapter data found for server {0}", type);
            }
        }

        /// <summary>
        /// Hardware settings for the onboard NIC adapter, for reporting
        /// </summary>
        private void OnHwSettingsChanged(object sender, HwSettingsChangeEventArgs e)
        {
            var macAddress = e.NewHwSettings.MacAddress;
            // A null or empty MAC address from the adapter marks the value invalid and puts the
            // placeholder back.
            serverDiagnostics.ServerMacAddressValid = !String.IsNullOrEmpty(macAddress);
            serverDiagnostics.ServerMacAddress = serverDiagnostics.ServerMacAddressValid ? macAddress : "00bad0add000";
        }

        #region Subscriber Callbacks
        /// <summary>
        /// Sends a text message to all subscribers.
        /// </summary>
        public void AllReturnMessage(string mess)
        {
            try
            {
                foreach (var subscriber in GetSubscribersCopy())
                {
                    try
                    {
                        subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().ReturnMessage(mess);
                    }
                    catch (Exception p)
                    {
                        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AllReturnMessage failed when calling {0}.", subscriber);
                        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
                        // A subscriber whose callback fails has its channel aborted. The resulting
                        // Faulted or Closed event then drives its removal through
                        // HandleChannelError.
                        subscriber.AbortChannel();
                    }
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to return message to all subscribers.");
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
            }
        }

        /// <summary>
        /// Informs all subscribers about a newly added function.
        /// </summary>
        public void AllBatchReturnNewFunctionAdded(FunctionId functionId)
        {
            try
            {
                // This check skips the copy and the loop when nobody is subscribed. HasSubscribers
                // reads Count without a lock.
                if (!HasSubscribers)
                    return;

                foreach (var subscriber in GetSubscribersCopy())
                {
                    subscriber.BatchSpecificReturnNewFunctionAdded(functionId);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to send information about a newly added function to all subscribers.");
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
            }
        }

        public void BatchSpecificReturnProxyDisplay(AssignerServiceSubscriberInfo subscriber, int functionHandle, ref ValueEventArgs e)
        {
            // When allowDisplay is off, the call is logged with the same "failed to find
            // subscriber" message as when the subscriber is null.
            if (allowDisplay && subscriber != null)
            {
                subscriber.BatchSpecificReturnProxyDisplay(functionHandle, ref e);
                return;
            }
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "BatchSpecificReturnProxyDisplay: Failed to find subscriber...");
        }

        public void BatchSpecificReturnProxyPrepareAndControlHandle(AssignerServiceSubscriberInfo subscriber, int functionHandle, int controlHandle, ref PrepareEventArgs e)
        {
            if (allowDisplay && subscriber != null)
            {
                subscriber.BatchSpecificReturnProxyPrepareAndControlHandle(functionHandle, controlHandle, ref e);
                return;
            }
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "BatchSpecificReturnProxyPrepareAndControlHandle: Failed to find subscriber...");
        }

        private void ReturnProxyDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs message)
        {
            try
            {
                if (allowDisplay)
                {
                    subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().ReturnProxyDisplayMessage(serverDiagnostics.ServerInstanceId, subscriber.ClientsIdeaOfServerLocation, functionHandle, message);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to return message to specific server.");
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificReturnProxyDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            // Display replies go through replyQueue, so the assigner thread does not block on a
            // slow client callback. Because the subscriber is captured when the task is queued, a
            // subscriber removed before the task runs is still called.
            replyQueue.EnqueueTask(delegate { ReturnProxyDisplayMessage(subscriber, functionHandle, m); });
        }

        private void ReturnProxyAllDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs message)
        {
            try
            {
                if (allowDisplay)
                {
                    subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().ReturnProxyAllDisplayMessage(serverDiagnostics.ServerInstanceId, subscriber.ClientsIdeaOfServerLocation, functionHandle, message);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to return all message to specific server.");
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificReturnProxyAllDisplayMessage(AssignerServiceSubscriberInfo subscriber, int functionHandle, MsgEventArgs m)
        {
            replyQueue.EnqueueTask(delegate { ReturnProxyAllDisplayMessage(subscriber, functionHandle, m); });
        }

        private void PleaseResynchronise(AssignerServiceSubscriberInfo subscriber)
        {
            try
            {
                subscriber.Context.GetCallbackChannel<IAssignerServiceCallback>().PleaseResynchronise(serverDiagnostics.ServerInstanceId, subscriber.ClientsIdeaOfServerLocation);
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to as server to please resynchronise.");
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Error {0}", p);
                subscriber.AbortChannel();
            }
        }

        public void BackgroundSpecificPleaseResynchronise(AssignerServiceSubscriberInfo subscriber)
        {
            replyQueue.EnqueueTask(delegate { PleaseResynchronise(subscriber); });
        }
        #endregion

        /// <summary>
        /// Returns the version from the IAssignerService interface
        /// </summary>
        public int AssignerServiceVersion()
        {
            return serviceVersion;
        }
        #region CmdModel Diagnostics
        /// <summary>
        /// CmdModel based diagnostics to interrogate the putative assigner service
        /// </summary>
        private void SetupDiagnostics()
        {
            // Top level menu item
            var serviceStatusCommands = new CmdLevel("SERVice", "Assigner Service diagnostics");


            // cmdModel: list subscribers
            serviceStatusCommands.AddCmd(new Cmd("Subscribers", "List all subscribers", ListSubscribers));

            // cmdModel: Allow Display on/off
            serviceStatusCommands.AddCmd(new Cmd("Allow",
                "[t/f] Set/show sending of display info on/off", AllowDisplay));

            // cmdModel: List client connections
            serviceStatusCommands.AddCmd(new Cmd("COnnections", "List all connections", ListConnections));

            // cmdModel : Send message to everyone
            serviceStatusCommands.AddCmd(new Cmd("SEndmessage", "<message> Send a diagnostic text message to all clients", SendMessageToAll));

            // cmdModel: Timeout Clients
            serviceStatusCommands.AddCmd(new Cmd("Timeout", "<timeout secs> Set clients' timeout period in seconds", SetTimeout,
                new MandatoryArgument("timeoutsec", "Client disconnect timeout in seconds")));

            var serverCommands =
                Singleton<Interp>.Instance.FindOrAddLevel("ASSigner");

            serverCommands.AddCmd(serviceStatusCommands);
        }


        /// <summary>
        /// Diagnostics to show the status of the assigner service.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Server (our) InstanceID [{1}]", preamble, serverDiagnostics.ServerInstanceId);
            Console.WriteLine("{0}Allow Display [{1}]", preamble, allowDisplay);
            // Count is read without the subscribers lock, so the number shown may be stale.
            Console.WriteLine("{0}Number of subscribers this server has connected [{1}]", preamble, subscribers.Count);

            // Who are we?
            Console.WriteLine("{0}Server data:", preamble);
            serverDiagnostics.Show(preamble + "  ");
        }
        
        /// <summary>
        /// List the known subscribers
        /// </summary>
        private void ListSubscribers()
        {
            Console.WriteLine("Listing all subscribers:");
            foreach (var sub in GetSubscribersCopy())
            {
                Console.WriteLine("{0}", sub);
            }
        }
        
        /// <summary>
        /// List the client connections.
        /// </summary>
        private void ListConnections()
        {
            Console.WriteLine("Client Connections:");
            IEnumerable<ClientConnectionData> conns = GetClientConnectionList();

            int count = 0;

            foreach (var conn in conns)
            {
                AssignerServiceSubscriberInfo subscriberInfo = GetSubscriber(conn.InstanceId);
                int ticks = subscriberInfo != null
                    ? Environment.TickCount - subscriberInfo.LastUpdateTicks
                    : Environment.TickCount - conn.ContactTickCount;

                Console.WriteLine("{0}:{1} ID={2} Name={3} Status={4} Ticks={5} Chan={6}",
                    count++, conn.EndpointType, conn.InstanceId, conn.EndpointMachineName,
                    conn.ClientStatus, ticks, conn.Channel == null ? "null" : conn.Channel.State.ToString());
            }
        }
        
        /// <summary>
        /// Determines whether diagnostic info can be sent to the subscribers.
        /// </summary>
        private void AllowDisplay()
        {
            // With no argument, the command just shows the current setting without changing it.
            if (!Singleton<Interp>.Instance.EndOfLine())
                allowDisplay = Singleton<Interp>.Instance.GetBoolean();
            Console.WriteLine("Allow display is set to {0}", allowDisplay);
        }
        
        /// <summary>
        /// Thread safe copy of client connections
        /// </summary>
        private IEnumerable<ClientConnectionData> GetClientConnectionList()
        {
            List<ClientConnectionData> connectionList;
            lock (connectionLock)
            {
                // thread safe create new list of copies of clients
                connectionList = clientConnections.Values.ToList();
            }
            return connectionList;
        }
        
        /// <summary>
        /// Test send method to push a message to our subscribers.
        /// </summary>
        private void SendMessageToAll()
        {
            var message = Singleton<Interp>.Instance.RestOfLine();
            AllReturnMessage(message);
        }
        
        /// <summary>
        /// Diagnostics to change the client disconnection timeout.
        /// (Will impact all clients)
        /// </summary>
        /// <param name="args"></param>
        private void SetTimeout(UserArgumentValues args)
        {
            if (args.GetInt32ValueForArgument("timeoutsec", out int timeoutsec))
            {
                // Values under 5 seconds are refused. For example, an input of 30 sets the
                // override to 30000ms. An override of 0 means the 120s default is used.
                if (timeoutsec < 5)
                {
                    Console.WriteLine("Timeout is too short, I'm not setting it to that.");
                    return;
                }
                Console.WriteLine("Setting disconnect timeout to {0} secs)", timeoutsec);
                clientTimeoutOverrideMs = timeoutsec * 1000;
            }
        }
        #endregion

        #region private methods used after Interfaces for service...
        /// <summary>
        /// Common function to report if calls are taking too long,
        /// can be useful for checking bottlenecks.
        /// </summary>
        private void CheckOperationDuration(string operationName, int startTicks, int thresholdMs = defaultWarnThresholdMs)
        {
            // Call timing is only reported in development mode. The elapsed milliseconds use the
            // same wrap-safe TickCount subtraction as the timeout check.
            if (ProcessUtil.IsInDevelopmentMode)
            {
                int lTimeTaken = Environment.TickCount - startTicks;
                if (lTimeTaken > thresholdMs)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                        "IAssigner service operation \"{0}\" took too long ({1}ms)", operationName, lTimeTaken);
                }
            }
        }

        /// <summary>
        /// Called when the client gets a service call.
        /// Finds the subscriber (updating the LastUpdateTicks to indicate contact was made).
        /// Traces unknown subscribers
        /// </summary>
        /// <param name="instanceId">Client's ID</param>
        /// <returns>bool if subscriber is known</returns>
        private bool CheckSubscriberExistsAndUpdateTicks(int instanceId)
        {
            int lStartTicks = Environment.TickCount;
            bool foundSubscriber = false;

            try
            {
                AssignerServiceSubscriberInfo subscriberInfo = GetSubscriber(instanceId);
                // The last-contact time is refreshed only for calls from the subscriber's own
                // session. A call that reuses the ID from another session is treated as an unknown
                // subscriber.
                if (subscriberInfo != null && IsCurrentSession(subscriberInfo.Context))
                {
                    // current time is in Lastupdate time - indicating time of last contact.
                    subscriberInfo.LastUpdateTicks = Environment.TickCount;
                    foundSubscriber = true;
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CheckSubscriberExistsAndUpdateTicks: Exception: {0}", p);
            }
            finally
            {
                CheckOperationDuration("CheckSubscriberExistsAndUpdateTicks", lStartTicks);
            }

            return foundSubscriber;
        }
        #endregion

        #region WCF Interfaces
        /// <summary>
        /// WCF interface for service, traces the message from the client
        /// </summary>
        /// <param name="message">Messag from client</param>
        void IAssignerService.SendMessage(string message)
        {
            int lStartTicks = Environment.TickCount;
            try
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "SendMessage: AssignerService gets message \"{0}\"", message);
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SendMessage: failed with {0}", p);
            }
            finally
            {
                CheckOperationDuration("SendMessage", lStartTicks);
            }
        }

        /// <summary>
        /// WCF interface to the service.
        /// </summary>
        /// <param name="instanceId">The Client's InstanceID</param>
        /// <param name="functionHandle">The function Handle</param>
        /// <param name="functionId">The function's ID</param>
        /// <returns>A unique control handle</returns>
        int IAssignerService.CreateProxyControl(int instanceId, int functionHandle, FunctionId functionId)
        {
            int lStartTicks = Environment.TickCount;
            try
            {
                // Requests are forwarded only for subscribers that this check confirms, and every
                // forwarded call also counts as contact for the timeout.
                if (CheckSubscriberExistsAndUpdateTicks(instanceId))
                {
                    return assigner.CreateProxyControl(instanceId, functionHandle, functionId);
                }
                else
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CreateProxyControl: Cannot find subscriber info for client {0}", instanceId);
                }
                // -1 is the failure value for a control handle, for both an unknown subscriber and
                // an exception.
                return -1;
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CreateProxyControl: failed with {0}", p);
                return -1;
            }
            finally
            {
                CheckOperationDuration("CreateProxyControl", lStartTicks);
            }
        }

        /// <summary>
        /// Interface to service - used when operator attempts to change something.
        /// Passes the input to the assigner.
        /// </summary>
        void IAssignerService.BatchInput(int instanceId, AssignerBatchSend batch)
        {
            int lStartTicks = Environment.TickCount;
            try
            {
                if (CheckSubscriberExistsAndUpdateTicks(instanceId))
                {
                    assigner.HandleBatchInput(instanceId, batch);
                }
                else
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "BatchInput: Cannot find subscriber info for client {0}", instanceId);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "BatchInput: failed with {0}", p);
            }
            finally
            {
                CheckOperationDuration("BatchInput", lStartTicks);
            }
        }
        
        /// <summary>
        /// Creates a new client connection in response to a new client connecting to the service.
        /// </summary>
        /// <param name="request">Subscription Details</param>
        /// <returns>The new Client connection</returns>
        /// <remarks>Also Disconnects any existing client that is using the same Instance ID</remarks>
        private ClientConnectionData ConnectClient(ClientSubscriptionRequestArgs request)
        {
            // The instance ID is a fresh random non-negative int for each connect. A collision
            // with a live client is unlikely, but when it happens the older client is disconnected
            // first.
            var instanceId = randomGenerator.Next();

            // DisconnectClient only marks the old connection Stopped and does not remove it from
            // clientConnections. AddConnection uses Dictionary.Add, so it would then throw on the
            // duplicate key. That exception is caught in UpdateSubscription and returned as an
            // Error reply.
            if (GetClientConnection(instanceId) != null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ConnectClient: There is already a client with instance ID {0} - removing...", instanceId);
                DisconnectClient(instanceId, "Client is connecting with same ID!");
            }

            // Allocate client connection
            var clientConnection = AddNewClient(request.ClientDetails, instanceId);
            // We have a new client connection and subscription...

            // remove existing subscriber if it exists then re-subscribe
            AddServiceAndAssignerSubscriber(clientConnection, request.ServerLocationFromClient, "ConnectClient");

            // Connected is set only after the subscriber step. If that step failed, it had set
            // Disconnected, and this line overwrites that status.
            clientConnection.ClientStatus = ClientConnectionStatus.Connected;

            CallClientConnectionChange(clientConnection);

            return clientConnection;
        }

        private void DisconnectClient(int instanceId, string reason)
        {
            ClientConnectionData clientConnection = GetClientConnection(instanceId);

            if (clientConnection != null)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "DisconnectClient: Disconnect client with ID {0} because \"{1}\"", instanceId, reason);
				
                // Remove subscriber (if it exists)
                lock (subscribers)
                {
                    if (subscribers.ContainsKey(clientConnection.InstanceId))
                    {
                        RemoveServiceAndAssignerSubscriberInfo(clientConnection, "DisconnectClient");
                        
                    }
                }

                clientConnection.ClientStatus = ClientConnectionStatus.Stopped;
                CallClientConnectionChange(clientConnection);
            }
        }

        /// <summary>
        /// Interface to update the client subscription to the service.
        /// Allows the client to connect or disconnect to the assigner,
        /// or update the surface ID to communicate the type and index of presentation framework.
        /// </summary>
        /// <param name="request">Detailed request to update the subscription</param>
        /// <returns>Status reply to the client.</returns>
        ServerSubscriptionReplyArgs IAssignerService.UpdateSubscription(ClientSubscriptionRequestArgs request)
        {
            int lStartTicks = Environment.TickCount;
            try
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "UpdateSubscription: '{0}'", request);
                
                var connectionStatus = new ServerSubscriptionReplyArgs
                {
                    ServerMacAddress = serverDiagnostics.ServerMacAddress,
                    ServerMachineName = serverDiagnostics.ServerMachineName
                };

                try
                {
                    lock (connectionLock)
                    {
                        // client wants to connect
                        if (request.Command == ServerConnectionCommand.Connect)
                        {
                            var clientConnection = ConnectClient(request);

                            // set up the reply
                            connectionStatus.ServerStatus = ServerConnectionStatus.ConnectedSuccessfully;
                            connectionStatus.ServerMessage = connectedMessage;
                            connectionStatus.ClientId = clientConnection.InstanceId;
                        }
                        // client wants to disconnect
                        else if (request.Command == ServerConnectionCommand.Disconnect)
                        {
                            var clientToDisconnect = GetClientConnection(request.ClientDetails.InstanceId);
                            // Only the session that owns a connection may disconnect it. An
                            // unknown ID still goes through DisconnectClient, which does nothing
                            // for it. A request from another session is refused but still gets a
                            // Disconnected reply.
                            if (clientToDisconnect == null || IsCurrentSession(clientToDisconnect.ExecutionContext))
                            {
                                DisconnectClient(
                                    request.ClientDetails.InstanceId,
                                    "Asked to disconnect by client");
                            }
                            else
                            {
                                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "UpdateSubscription: Disconnect request for client {0} came from a different session.", request.ClientDetails.InstanceId);
                            }

                            connectionStatus.ServerStatus = ServerConnectionStatus.Disconnected;
                            connectionStatus.ServerMessage = disconnectingMessage;
                            // -1 tells the client it no longer has a valid ID, the same value
                            // returned on a failed CreateProxyControl.
                            connectionStatus.ClientId = -1;
                        }
                        // client updates surface ID of subscription
                        else if (request.Command == ServerConnectionCommand.UpdateSurfaceId)
                        {
                            AssignerServiceSubscriberInfo subscriberInfo = GetSubscriber(request.ClientDetails.InstanceId);
                            // A surface ID update is accepted only from the session that created
                            // the subscriber. Any other session gets an Error reply with
                            // updateErrorMessage.
                            if (subscriberInfo == null || !IsCurrentSession(subscriberInfo.Context))
                            {
                                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateSubscription: Could not find subscriber to update Surface ID.");
                                connectionStatus.ServerStatus = ServerConnectionStatus.InvalidOrError;
                                connectionStatus.ServerMessage = updateErrorMessage;
                            }
                            else
                            {
                                connectionStatus.ServerStatus = ServerConnectionStatus.ConnectedSuccessfully;
                                connectionStatus.ServerMessage = connectedMessage;
                                connectionStatus.ClientId = subscriberInfo.ClientInstanceId;

                                // Index and ConnectivityMode are stored even when Index is null.
                                // The SurfaceId then keeps its previous value.
                                subscriberInfo.ConnectionData.Index = request.ClientDetails.Index;
                                subscriberInfo.ConnectionData.ConnectivityMode = request.ClientDetails.ConnectivityMode;

                                if (subscriberInfo.ConnectionData.Index != null)
                                {
                                    subscriberInfo.SurfaceId = new SurfaceId(subscriberInfo.ConnectionData.ConnectivityMode, subscriberInfo.ConnectionData.Index.Value);
                                }
                                else
                                {
                                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateSubscription: Could not update Surface ID as Index was null.");
                                }
                            }
                        }
                        else
                        {
                            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateSubscription: Invalid command {0}", request.Command);
                            connectionStatus.ServerStatus = ServerConnectionStatus.InvalidOrError;
                            connectionStatus.ServerMessage = "Invalid connection call";
                        }

                        // feedback the name of the server to the client
                        connectionStatus.ServerMessage += " '" + connectionStatus.ServerMachineName + "'";
                    }
                }
                catch (Exception p)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Exception during UpdateSubscription '{0}'", p);
                    connectionStatus.ServerStatus = ServerConnectionStatus.InvalidOrError;
                    connectionStatus.ServerMessage = "Exception during server update: '" + p.Message + "'";
                }

                return connectionStatus;
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "UpdateSubscription: {0}", p);
            }
            finally
            {
                CheckOperationDuration("UpdateSubscription", lStartTicks, subscriptionWarnThresholdMs);
            }

            // This is reached only if building the reply itself throws. Exceptions inside the
            // command handling already return an Error reply above.
            return null;
        }

        /// <summary>
        /// Trivial diagnostic operation to verify connectivity
        /// </summary>
        /// <param name="clientTicks"></param>
        /// <returns></returns>
        long IAssignerService.GetServerTicks(long clientTicks)
        {
            int lStartTicks = Environment.TickCount;
            long ticks = (long)EnvironmentEx.TickCount64;

            try
            {
                // The server's 64-bit tick count is read before the try and returned. The finally
                // block still logs it next to the client's value.
                return ticks;
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetServerTicks: Exception: {0}", p);
            }
            finally
            {
                CheckOperationDuration("GetServerTicks", lStartTicks);
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "GetServerTicks: Client ticks:{0} our ticks{1}", clientTicks, ticks);
            }

            return 0;
        }

        /// <summary>
        /// Tell the server the the client is still alive.
        /// </summary>
        /// <param name="instanceId">ID from client</param>
        void IAssignerService.TellSeverWereAlive(int instanceId)
        {
            int lStartTicks = Environment.TickCount;
            try
            {
                if (CheckSubscriberExistsAndUpdateTicks(instanceId))
                {
                    // A session mismatch is only traced here. The contact time has already been
                    // updated by the check above.
                    CheckSessionId(instanceId);
                }
                else
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TellSeverWereAlive: Cannot find subscriber info for client {0}", instanceId);
                }
            }
            catch (Exception p)
            {
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TellSeverWereAlive: Exception: {0}", p);
            }
            finally
            {
                CheckOperationDuration("TellSeverWereAlive", lStartTicks);
            }
        }
        #endregion
    }
}
