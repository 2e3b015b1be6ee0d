namespace PRIRORA.DraneNo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using PRIRORA.AssignerInterface;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkConnectedClientManagerLib;
    using PRIRORA.NetworkConnectionManagerLib;
    using PRIRORA.NetworkDatabaseLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using MemoryPool = PRIRORA.UtilsLib.MemoryPool;

    /// <summary>
    /// This is the part of the client that runs with a client application and
    /// provides a connection to the (singleton) assigner service that lives
    /// somewhere in N000. By connecting through this object the client aplication
    /// can be assigned a FrameWork controller (and potentially other controllers)
    /// Once connection is established the client can request that control
    /// commands are sent to the controller and the controller will return
    /// values to the client. This object works with an object called
    /// AssignerServiceCallbackChannel to allow it to recive values.
    /// </summary>
    public class AssignerClient
    {
        #region Fields

        /// <summary>
        /// The sequence number expected before any message has been received.
        /// </summary>
        private const int InitialSequenceNumber = int.MaxValue - 100;

        /// <summary>
        /// The minimum number of seconds client pauses before trying to reconnect to a server.
        /// </summary>
        private readonly TimeSpan connectionTimeoutTimeSpan = TimeSpan.FromSeconds(2);

        private readonly object sequenceNumberLock = new object();

        private readonly ISupportsAssignerClient rootManager;

        private readonly SeverityTraceSource traceSource;
        private readonly SeverityTraceSource infoTraceSource;

        private readonly InputBatcher batcher;

        /// <summary>
        /// The Operation Actions Queue.
        /// </summary>
        private readonly PcActionQueue operationActionsQueue;

        /// <summary>
        /// Provides a persistent store for connection information
        /// </summary>
        private readonly ServiceConnectionInfo connectionInfo;

        /// <summary>
        /// The channel.
        /// </summary>
        private readonly ConnectedDuplexManagedClient<IAssignerService, IAssignerServiceCallback> channel;

        /// <summary>
        /// How we will check we are still connected
        /// </summary>
        private readonly Timer connectionTimer;

        /// <summary>
        /// The service version.
        /// </summary>
        private int? serviceVersion;

        /// <summary>
        /// Whether the input timeout has been explicitly disabled.
        /// </summary>
        private readonly bool disableInputtimout;

        private readonly HostNetworkInfo hostNetwork;
        private readonly string publicName;

        /// <summary>
        /// Current server tick offset (if we are local we want it as close to zero as possible)
        /// </summary>
        private long serverTicksOffset;

        /// <summary>
        /// How we will tell the server our tick offset from time to time so it doesn't
        /// get called a well synced timer.
        /// </summary>
        private Timer synchroniseTimer;

        /// <summary>
        /// How long to wait between time syncs.
        /// </summary>
        private TimeSpan nextSync = TimeSpan.FromHours(1);

        /// <summary>
        /// Whether we are (or have just triggered) resynconising
        /// </summary>
        private bool resynchronising;

        private int lastSequenceNumber = InitialSequenceNumber;

        #endregion

        #region public events

        /// <summary>
        /// Event that gets fired on newly constructed objects with the current connection state.
        /// </summary>
        public event EventHandler<ConnectionChangedEventArgs> ConnectionChanged;

        /// <summary>
        /// Event that gets fired when service reassignment status has changed
        /// </summary>
        public event EventHandler<ClientReassignmentInfoEventArgs> ServiceReassignmentStatusChanged;

        #endregion public events

        #region Construction and destruction

        /// <summary>
        /// The constructor for the AssignerClient class.
        /// </summary>
        /// <param name="serverLocation">The server location &gt;.</param>
        /// <param name="assigner">The assigner &gt;.</param>
        /// <param name="type">The type &gt;.</param>
        /// <param name="netInfo"></param>
        /// <param name="connectToComponent"></param>
        /// <param name="disableInputTimeout"></param>
        public AssignerClient(ServerLocation serverLocation, ISupportsAssignerClient assigner, ComponentType type, HostNetworkInfo netInfo, NetworkComponentType connectToComponent, bool disableInputTimeout)
        {
            var postfix = type.ShortEnumName().ToLower() + "_" + serverLocation.ShortEnumName();

            this.publicName = "Client_" + postfix;
            this.traceSource = new SeverityTraceSource("AssignerClient_" + postfix);

            this.infoTraceSource = new SeverityTraceSource("AssignerClient_" + postfix + "(info)", SourceLevels.Information);

            this.hostNetwork = netInfo;
            this.disableInputtimout = disableInputTimeout;

            this.hostNetwork.HostProviderInitialised += this.HostProviderHasBeenInitialised;

            // If registration fails, the handler stays attached so registration is tried again
            // when the host provider initialises. On success it is detached immediately.
            if (!this.hostNetwork.RegisterAndGetCurrentIpAddress(this.HostNetworkInformationChanged, out var clientIpAddress))
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "HostNetwork registration failed.");
            }
            else
            {
                this.hostNetwork.HostProviderInitialised -= this.HostProviderHasBeenInitialised;
            }

            var endPointClientConnectionInfo = new EndpointConnectionData(type, ProcessUtil.MachineName)
            {
                EndpointNetworkComponentType = connectToComponent.ToString(),
                EndPointIpAddress = clientIpAddress,
                EndpointUserName = ProcessUtil.MachineName,
            };

            this.connectionInfo = new ServiceConnectionInfo(endPointClientConnectionInfo, serverLocation);

            this.rootManager = assigner;

            this.operationActionsQueue = new PcActionQueue("AssignerClient Connection Change notifier " + postfix, this.traceSource);
            this.batcher = new InputBatcher(this, this.traceSource);

            this.channel = new ConnectedDuplexManagedClient<IAssignerService, IAssignerServiceCallback>(
                new AssignerServiceCallbackHandler(this.rootManager, this), connectToComponent, typeof(IAssignerService).ToString(), true, DefaultBindings.GetLargeMessageServiceBindings())
            {
                SynchronizationContextForClient = new AssignerSyncronisationContext(string.Format(CultureInfo.InvariantCulture, "WCF client thread for \"{0}\"", serverLocation)),
            };

            this.SetBehaviourReplacerForAssignerProtoBufEnumMapping();

            this.channel.PrepareForDisconnect += this.DisconnectThenTryReconnect;
            this.channel.ConnectionStateHasChanged += this.OnConnectionStateHasChanged;

            this.channel.StartConnecting();
            // The first keep-alive comes 2 s after construction. It only pings once the channel is
            // connected and subscribed.
            this.connectionTimer = new Timer(this.TellServerWeAreAlive, null, this.connectionTimeoutTimeSpan, Timeout.InfiniteTimeSpan);

            this.StartSynchronising();
        }

        #endregion Construction and destruction

        #region Public methods

        /// <summary>
        /// Calls the disable input timeout.
        /// </summary>
        public void DisableInputtimout()
        {
            this.batcher.DisableInputTimeout();
        }

        /// <summary>
        /// Calls the enable input timeout.
        /// </summary>
        public void EnableInputTimoutAfterDelay()
        {
            this.batcher.EnableInputTimeoutAfterDelay();
        }

        #endregion Public methods

        #region Methods

        /// <summary>
        /// Will respond with a call to the proxy service if we are subscribed.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="surfaceId">The surface id.</param>
        private void SurfaceIdUpdateCallback(object state, SurfaceId? surfaceId)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "SurfaceIdUpdateCallback: Got callback with Surface ID {0}", surfaceId);
            lock (this.channel)
            {
                if (!this.channel.Connected())
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Cannot update Surface ID - Not connected.");
                    return;
                }

                if (!surfaceId.HasValue)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Called back but there is no Surface ID!");
                    return;
                }

                // update service if version modern enough to understand connection indexes.
                if (this.serviceVersion < 5)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Service version too old to update Surface ID");
                    return;
                }

                // Stored before the call, so a later Ping or resubscribe also carries the new
                // index even if this request throws.
                this.connectionInfo.ClientDetails.Index = surfaceId.Value.ConnectionIndex;
                this.connectionInfo.ClientDetails.ConnectivityMode = surfaceId.Value.ConnectivityMode.ToString();

                var connectToServerRequest = new ClientSubscriptionRequestArgs
                {
                    Command = ServerConnectionCommand.UpdateSurfaceId,
                    ServerLocationFromClient = this.connectionInfo.ServerLocation,
                    ClientDetails = this.connectionInfo.ClientDetails,
                };

                try
                {
                    ServerSubscriptionReplyArgs response;

                    lock (this.channel.ClientLock)
                    {
                        response = this.channel.Client.UpdateSubscription(connectToServerRequest);
                    }

                    this.connectionInfo.ServerStatus = response.ServerStatus;
                    this.connectionInfo.ServerMessage = response.ServerMessage;
                }
                catch (Exception ex)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "SurfaceIdUpdateCallback: Exception: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Connects to the Assigner service.
        /// </summary>
        /// <param name="subscribeOnConnection">
        /// if set to <c>true</c> [subscribe on connection].
        /// </param>
        private void UpdateServerStatus(bool subscribeOnConnection)
        {
            lock (this.channel)
            {
                if (!this.channel.Connected())
                {
                    return;
                }

                this.connectionInfo.ClientDetails.Address = this.channel.CurrentEndpoint;
                this.connectionInfo.ClientDetails.IsLocal = this.channel.LocalUri;

                if (subscribeOnConnection)
                {
                    var value = NetworkConnectionManager.Instance.GetSurfaceIdCallback(this.SurfaceIdUpdateCallback, this);

                    if (!value.HasValue)
                    {
                        this.traceSource.TraceEvent(TraceEventType.Information, 0, "UpdateServerStatus: Could not get Surface ID at connection time.");
                    }

                    // When no Surface ID is available yet, DefaultInternalId is sent. The real
                    // value arrives later through SurfaceIdUpdateCallback.
                    this.connectionInfo.ClientDetails.Index = value.GetValueOrDefault(SurfaceId.DefaultInternalId).ConnectionIndex;
                    this.connectionInfo.ClientDetails.ConnectivityMode = value.GetValueOrDefault(SurfaceId.DefaultInternalId).ConnectivityMode.ToString();
                }

                var connectToServerRequest = new ClientSubscriptionRequestArgs
                {
                    Command = subscribeOnConnection ? ServerConnectionCommand.Connect : ServerConnectionCommand.Ping,
                    ServerLocationFromClient = this.connectionInfo.ServerLocation,
                    ClientDetails = this.connectionInfo.ClientDetails,
                };

                try
                {
                    ServerSubscriptionReplyArgs response;
                    lock (this.channel.ClientLock)
                    {
                        response = this.channel.Client.UpdateSubscription(connectToServerRequest);
                    }

                    this.traceSource.TraceEvent(TraceEventType.Verbose, 0, "UpdateServerStatus: reply was '{0}'", response);

                    this.connectionInfo.ServerDetails.EndpointMacAddress = response.ServerMacAddress;
                    this.connectionInfo.ServerDetails.EndpointMachineName = response.ServerMachineName;
                    this.connectionInfo.ServerStatus = response.ServerStatus;

                    // The ClientId is stored even when it is -1, and -1 is the same value written
                    // on disconnect to mean no instance.
                    if (response.ClientId == -1 && subscribeOnConnection)
                    {
                        this.traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Got default ClientId in response to a connection attempt.");
                    }

                    this.connectionInfo.ClientDetails.InstanceId = response.ClientId;
                    this.connectionInfo.ServerMessage = response.ServerMessage;

                    if (subscribeOnConnection)
                    {
                        try
                        {
                            lock (this.channel.ClientLock)
                            {
                                this.serviceVersion = this.channel.Client.AssignerServiceVersion();
                            }
                        }
                        catch (Exception exception)
                        {
                            this.traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Failed to get service version: {0}", exception);
                        }
                    }
                    else
                    {
                        // Since we are not reconnecting then ensure we ask the server for the version next time.
                        this.serviceVersion = null;
                    }
                }
                catch (Exception exception)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "UpdateServerStatus: Get exception: {0}", exception);
                }
            }
        }

        /// <summary>
        /// Tells the server we are connected.
        /// </summary>
        /// <param name="state">
        /// </param>
        private void TellServerWeAreAlive(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("TellServerWeAreAlive");

                this.traceSource.TraceEvent(TraceEventType.Verbose, 0, "TellServerWeAreAlive() called");

                // Send a ping in case the server has forgotten.
                try
                {
                    lock (this.channel)
                    {
                        if (this.ConnectedAndSubscribed())
                        {
                            lock (this.channel.ClientLock)
                            {
                                this.channel.Client.TellSeverWereAlive(this.connectionInfo.ClientDetails.InstanceId);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "TellServerWeAreAlive: Failed with {0}", ex);
                }
            }
            finally
            {
                // The timer is one-shot and is re-armed in finally. This gives a gap of at least 2
                // s between pings, measured from the end of each call, so a slow call never
                // overlaps with the next one.
                this.connectionTimer.Change(this.connectionTimeoutTimeSpan, Timeout.InfiniteTimeSpan);
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// ConnectionChangedCallbackThread.
        /// </summary>
        /// <param name="connectionInfo">
        /// The connection info.
        /// </param>
        private void DoConnectionChanged(ServiceConnectionInfo connectionInfo)
        {
            this.traceSource.TraceEvent(TraceEventType.Information, 0, "DoConnectionChanged called with {0}", connectionInfo.ServerStatus);

            try
            {
                var args = new ConnectionChangedEventArgs();

                lock (this.channel)
                {
                    args.Address = this.channel.CurrentEndpoint;
                    args.Connected = connectionInfo.ServerStatus == ServerConnectionStatus.ConnectedSuccessfully;
                    args.EndpointMacAddress = connectionInfo.ServerDetails.EndpointMacAddress;
                }

                // Raised through the queue so subscriber callbacks cannot block the
                // connection-state handler and keep the order in which changes were made.
                this.operationActionsQueue.EnqueueTask(() => this.ConnectionChangedAction(args));
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "DoConnectionChanged encountered exception: {0}", ex);
            }
        }

        /// <summary>
        /// The connection changed action.
        /// </summary>
        /// <param name="changedEventArgs">
        /// The changed event args.
        /// </param>
        private void ConnectionChangedAction(ConnectionChangedEventArgs changedEventArgs)
        {
            try
            {
                this.ConnectionChanged?.Invoke(this, changedEventArgs);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "ConnectionChangedAction exception during callback: {0}", ex);
            }
        }

        /// <summary>
        /// Reassignment changed callback thread
        /// </summary>
        /// <param name="localConnect">
        /// The local connect.
        /// </param>
        /// <param name="inProgress">
        /// The in progress.
        /// </param>
        private void DoReassignmentChanged(bool localConnect, bool inProgress)
        {
            this.ServiceReassignmentStatusChanged?.Invoke(
                this,
                new ClientReassignmentInfoEventArgs { ConnectedLocally = localConnect, ReassignmentInProgress = inProgress });
        }

        /// <summary>
        /// Execute reassignment command on a separate thread
        /// </summary>
        private void ReassignToOtherService()
        {
            var unusedReassignTask = System.Threading.Tasks.Task.Run(this.ReassignToService);
        }

        /// <summary>
        /// Tell the rest of the system that we are waiting for connection asynchronously
        /// </summary>
        /// <param name="timeout">the timeout (ms) to wait for</param>
        /// <returns>Whether all functions have connected or not (ever connected fields will have been updated in their own right).</returns>
        public bool WaitForProxyFunctionsToConnect(int timeout)
        {
            return this.rootManager.WaitForProxyFunctionsToConnect(this.connectionInfo.ServerLocation, timeout);
        }


        /// <summary>
        /// Uh-oh - the connection has been lost!.
        /// </summary>
        private void DisconnectThenTryReconnect(object sender, EventArgs e)
        {
            try
            {
                this.UpdateServerStatus(subscribeOnConnection: false);
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "DisconnectThenTryReconnect: Update server status failed with {0}", ex);
            }
        }

        /// <summary>
        /// Is called when the state of the connection changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArg">
        /// The event arguments.
        /// </param>
        private void OnConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs eventArg)
        {
            lock (this.channel)
            {
                this.infoTraceSource.TraceEvent(TraceEventType.Information, 0, "AssignerClient: ManagedClient Connection to {0} is now {1}", this.connectionInfo.ServerLocation, this.channel.Connected() ? "Connected" : "Disconnected");

                if (this.channel.Connected())
                {
                    this.SetInputTimeoutMode();

                    try
                    {
                        // Reset before subscribing so the first numbered message after a reconnect
                        // is compared against the initial value and not against the previous
                        // connection's sequence.
                        this.lastSequenceNumber = InitialSequenceNumber;
                        this.UpdateServerStatus(subscribeOnConnection: true);
                        this.GetServerTickOffset();
                        // This is set after the subscribe call returns, whether or not the service
                        // actually replied with a subscribed status. UpdateServerStatus swallows
                        // its own exceptions, so the status can read ConnectedSuccessfully after a failed
                        // subscribe.
                        this.connectionInfo.ServerStatus = ServerConnectionStatus.ConnectedSuccessfully;

                        this.infoTraceSource.TraceEvent(
                            TraceEventType.Information,
                            0,
                            "AssignerClient: now subscribed to {0} AssignerService with Client Id {1}",
                            this.connectionInfo.ServerLocation,
                            this.connectionInfo.ClientDetails.InstanceId);

                        // Reassignment runs on a pool task so the channel lock held here is not
                        // kept for the length of the reassignment.
                        this.ReassignToOtherService();
                    }
                    catch (Exception ex)
                    {
                        this.traceSource.TraceEvent(TraceEventType.Error, 0, string.Format(CultureInfo.InvariantCulture, "OnConnectionStateHasChanged: Reconnecting failed: {0}", ex));
                    }
                }
                else
                {
                    this.connectionInfo.ServerStatus = ServerConnectionStatus.Disconnected;
                    this.connectionInfo.ClientDetails.InstanceId = -1;
                    // The service handles are only valid for this connection, so they are cleared
                    // on disconnect and recreated through reassignment after reconnecting.
                    this.rootManager.ClearAllProxyFuncControlHandles(this.connectionInfo.ServerLocation);

                    this.serviceVersion = null;
                }
            }

            // Called outside the channel lock. DoConnectionChanged snapshots state under the lock
            // and hands the event to the action queue, so handlers run on the queue thread.
            this.DoConnectionChanged(this.connectionInfo);
        }

        /// <summary>
        /// Sets the input timeout mode.
        /// </summary>
        private void SetInputTimeoutMode()
        {
            var endpoint = this.channel.CurrentEndpoint;

            if (string.IsNullOrWhiteSpace(endpoint))
            {
                return;
            }

            var endpointUri = new Uri(endpoint);

            if (endpointUri.Scheme == "net.tcp")
            {
                // Over TCP, inputs expire after 1000 ms, unless the console is multi-FPP or the
                // timeout was turned off at construction. Named pipes never expire inputs. Any
                // other scheme, or an empty endpoint, leaves the previous setting unchanged.
                if (NetworkGroupManager.Instance.PartOfMultiFppSystem() || this.disableInputtimout)
                {
                    // We are in multi-fpp system or has been explicitly asked to switch off input timeout,
                    // we do not want input timeout.
                    this.batcher.SetInputTimeout(null);
                }
                else
                {
                    // we are not in multi fpp system and we haven't been explicitly asked to turn off
                    // input timout, we do want input timeout.
                    this.batcher.SetInputTimeout(1000);
                }
            }
            else if (endpointUri.Scheme == Uri.UriSchemeNetPipe)
            {
                this.batcher.SetInputTimeout(null);
            }
        }

        /// <summary>
        /// Get the server tick offset by querying the server
        /// and calculating the difference between our system tickcount and then server.
        ///
        /// This will be zero if we are local.
        /// </summary>
        private void GetServerTickOffset()
        {
            try
            {
                // resynchronising is only ever cleared in this method's finally, even when the
                // method returns early here, and nothing in this class sets it to true. In
                // practice this guard does not block concurrent calls.
                if (this.resynchronising)
                {
                    this.traceSource.TraceEvent(TraceEventType.Error, 0, "GetServerTickOffset: Already resynchronising.");
                    return;
                }

                lock (this.channel)
                {
                    if (this.channel.Connected())
                    {
                        lock (this.channel.ClientLock)
                        {
                            // On a local connection both sides share one tick source, so the
                            // offset is forced to 0 without making a server call.
                            if (this.channel.LocalUri)
                            {
                                // No need to resynch if we are local.
                                this.serverTicksOffset = 0;
                            }
                            else
                            {
                                // get server system tick count
                                var ourTicks = (long)EnvironmentEx.TickCount64;
                                var serverTicks = this.channel.Client.GetServerTicks(ourTicks);

                                // We assume that the server returns the next tick that will come round.
                                var originalOffset = this.serverTicksOffset;

                                // a positive offset means we have to add some ticks to send correctly syncronised messages
                                this.serverTicksOffset = serverTicks - ourTicks;
                                var diff = this.serverTicksOffset - originalOffset;

                                if (diff != 0)
                                {
                                    this.infoTraceSource.TraceEvent(
                                        TraceEventType.Information,
                                        0,
                                        $"GetServerTickOffset: Old offset:{originalOffset}" +
                                        $" New offset:{this.serverTicksOffset} Changed by:{diff}" +
                                        $" Our ticks:{ourTicks} server ticks:{serverTicks}");
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"GetServerTickOffset: Encountered exception {ex}");

                // There has been an error so assume we have no offset
                this.serverTicksOffset = 0;
            }
            finally
            {
                this.resynchronising = false;
            }
        }

        /// <summary>
        /// Reassign to service in a thread
        /// </summary>
        private void ReassignToService()
        {
            try
            {
                ThreadManager.AddAndSetDebugName($"ReassignToService for location {this.connectionInfo.ServerLocation}");

                var localConnect = this.channel.LocalUri;
                try
                {
                    var startTickCount = Environment.TickCount;

                    this.DoReassignmentChanged(localConnect, inProgress: true);

                    // Send a Reassignment request to the Assigner service when reconnection is completed.
                    this.rootManager.ReassignToService(this.connectionInfo.ServerLocation);

                    this.infoTraceSource.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "AssignerClient: now reassigned to {0} AssignerService with Client Id {1} took {2}mS",
                        this.connectionInfo.ServerLocation,
                        this.connectionInfo.ClientDetails.InstanceId,
                        Environment.TickCount - startTickCount);
                }
                finally
                {
                    this.DoReassignmentChanged(localConnect, inProgress: false);
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, $"ReassignToService: Encountered exception {ex}");
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Called by the synchronise timer to synchronise time (on non local clients)
        /// </summary>
        /// <param name="argument">Not used - from callback.</param>
        private void SynchroniseAction(object argument)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ResychroniseOnTimer");
                this.GetServerTickOffset();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "ResychroniseOnTimer: Exception: {0}", ex);
            }
            finally
            {
                // Re-armed after every run, including a failed one. The interval is read again
                // each time, so a change made through SetResynchroniseTime takes effect from the
                // next run.
                this.synchroniseTimer.Change(this.nextSync, Timeout.InfiniteTimeSpan);
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Call to tell the console it should resynchronise.
        /// </summary>
        public void RequestResynchronise()
        {
            this.traceSource.TraceEvent(TraceEventType.Error, 0, "Got request to resynchronise from server due to stale input received from us.");
            // This check is only a hint: the flag is never set true, so repeated requests can each
            // start a resync task.
            if (!this.resynchronising)
            {
                var unusedResynchroniseTask = System.Threading.Tasks.Task.Run(this.ResynchroniseOnRequest);
            }
        }

        /// <summary>
        /// Get the tick offset to the server from time to time
        /// </summary>
        private void StartSynchronising()
        {
            this.synchroniseTimer = new Timer(this.SynchroniseAction, null, this.nextSync, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Called when incoming sequence number not in sequence (server-rollover or stale)
        /// </summary>
        private void ResynchroniseOnRequest()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ResynchroniseOnRequest");
                this.GetServerTickOffset();
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "ResynchroniseOnRequest: Exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the name for the commands.
        /// </summary>
        public string CommandLevelName => this.publicName;

        /// <summary>
        /// This is slightly misleading because we will stay connected if we get misbehaving
        /// server and it will cause us to look as if we are subscribed when we aren't (see
        /// context why).
        /// Checks if is connected and subscribed.
        /// </summary>
        /// <returns>
        /// true if [is connected and subscribed];
        /// otherwise, false.
        /// </returns>
        public bool ConnectedAndSubscribed()
        {
            lock (this.channel)
            {
                return this.channel.Connected() && this.connectionInfo.ServerStatus == ServerConnectionStatus.ConnectedSuccessfully;
            }
        }

        /// <summary>
        /// Checks if is subscribed (without checking the underlying connection stack state).
        /// so should be called in a way that protects the client.
        /// </summary>
        /// <returns>
        /// true if [is subscribed];
        /// otherwise, false.
        /// </returns>
        public bool Subscribed()
        {
            // Reads the status without taking the channel lock or checking the connection, so the
            // result can be out of date unless the caller holds the channel lock.
            return this.connectionInfo.ServerStatus == ServerConnectionStatus.ConnectedSuccessfully;
        }

        /// <summary>
        /// Gets the server location from client.
        /// </summary>
        /// <returns>
        /// The <see cref="ServerLocation"/>.
        /// </returns>
        public ServerLocation ServerLocationFromClient => this.connectionInfo.ServerLocation;

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <returns>
        /// The name.
        /// </returns>
        public string Name => this.connectionInfo.ClientDetails.EndpointMachineName;

        /// <summary>
        /// Gets the diag name.
        /// </summary>
        /// <returns>
        /// The diag name.
        /// </returns>
        public string DiagName => this.connectionInfo.ServerDetails.EndpointMachineName + "|" + this.connectionInfo.ServerLocation.ToString();

        /// <summary>
        /// Gets the service version.
        /// </summary>
        public int ServiceVersion => this.serviceVersion ?? 1;

        #endregion Properties

        #region Sequence number checking

        public void CheckSequence(int sequenceNo)
        {
            lock (this.sequenceNumberLock)
            {
                // -1 and -2 are passed over without updating lastSequenceNumber, so they never
                // disturb the running sequence check.
                if (sequenceNo == -1 || sequenceNo == -2)
                {
                    return;
                }

                // The mask keeps the expected value non-negative when incrementing past
                // int.MaxValue, so the sequence wraps to 0 instead of going negative. Starting
                // from InitialSequenceNumber (int.MaxValue - 100), the expected sequence after 100
                // messages is int.MaxValue, and the next one expected is 0. A mismatch is only
                // traced, and the received number is still taken as the new last value, so one gap
                // produces one warning rather than a warning for every message after it.
                if (sequenceNo != ((this.lastSequenceNumber + 1) & int.MaxValue))
                {
                    this.traceSource.TraceEvent(
                        TraceEventType.Warning,
                        0,
                        "out-of-sequence number: this {0} last {1}",
                        sequenceNo,
                        this.lastSequenceNumber);
                }

                this.lastSequenceNumber = sequenceNo;
            }
        }
        #endregion Sequence number checking

        #region General purpose methods for sending commands to whichever controllers we are connected to

        /// <summary>
        /// Will send message to the controller, can be used for configuration etc.
        /// </summary>
        /// <param name="mess">
        /// The message, this is a packet which need to have the correct
        /// structure for the commanded controller.
        /// </param>
        public void SendMessage(string mess)
        {
            lock (this.channel)
            {
                if (!this.ConnectedAndSubscribed())
                {
                    return;
                }

                lock (this.channel.ClientLock)
                {
                    this.channel.Client.SendMessage(mess);
                }
            }
        }

        /// <summary>
        /// Will create a proxy control for controller element.
        /// </summary>
        /// <param name="functionHandle">
        /// The handle given to us by the function,
        /// this data will be returned with it's control value.
        /// </param>
        /// <param name="functionId">Identifies the function.</param>
        public int CreateProxyControl(int functionHandle, FunctionId functionId)
        {
            var controlHandle = -1;

            try
            {
                lock (this.channel)
                {
                    if (this.ConnectedAndSubscribed())
                    {
                        lock (this.channel.ClientLock)
                        {
                            controlHandle = this.channel.Client.CreateProxyControl(
                                this.connectionInfo.ClientDetails.InstanceId,
                                functionHandle,
                                functionId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Failed calling CreateProxyControl on server {0} for function {1}", this.connectionInfo.ServerDetails.EndpointMachineName, functionId);
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "Error with client when creating proxy control {0}", ex);

                // Tracing happens here, then the exception is passed on to the caller. When the
                // client is not subscribed, -1 is returned without any call being made.
                throw;
            }

            return controlHandle;
        }

        /// <summary>
        /// Will create a proxy control for a controller element.
        /// </summary>
        /// <param name="functionHandle">The handle given to us by the function.</param>
        /// <param name="functionId">
        /// The function.
        /// </param>
        public void CreateProxyControlBatch(int functionHandle, FunctionId functionId)
        {
            this.batcher.Insert(new CreateProxyControlBatchElem(functionHandle, new FunctionId(functionId)));
        }

        /// <summary>
        /// Will expire a proxy control for a controller element.
        /// </summary>
        /// <param name="controlHandle">The control handle of the function being removed from the CM.</param>
        /// <param name="functionHandle">The function handle.</param>
        /// <param name="functionId">Identifies the function.</param>
        public void ExpireProxyControlBatch(int controlHandle, int functionHandle, FunctionId functionId)
        {
            this.batcher.Insert(new EpireProxyControlBatchElem(controlHandle, functionHandle, new FunctionId(functionId)));
        }

        /// <summary>
        /// Create and send an Input to Server with the specified control and values.
        /// </summary>
        /// <param name="controlHandle">
        /// The control Handle.
        /// </param>
        /// <param name="value">The output value.</param>
        public void SendProxyInputBatch(int controlHandle, ValueEventArgs value)
        {
            // The incoming value is cloned, so the pooled element does not share the caller's
            // object. The element is returned to the pool by the batcher after it is sent or
            // dropped.
            var elem = SendProxyInputBatchElem.MemoryPool.Get();
            elem.ControlHandle = controlHandle;
            elem.Value = (ValueEventArgs)value.Clone();
            elem.SequenceNo = elem.Value.SequenceNo;

            this.batcher.Insert(elem);
        }

        /// <summary>
        /// Will set value for all controllers - used by Makers.
        /// </summary>
        /// <param name="functionId">
        /// The function id.
        /// </param>
        /// <param name="functionLocation">
        /// The function location.
        /// </param>
        /// <param name="controlId">
        /// The control id.
        /// </param>
        public void MakeAssignmentBatch(FunctionId functionId, AssignerFunctionLocation functionLocation, ControlId controlId)
        {
            this.batcher.Insert(new MakeAssignmentBatchElem
            {
                FunctionId = new FunctionId(functionId),
                FunctionLocation = functionLocation,
                ControlId = new ControlId(controlId)
            });
        }

        /// <summary>
        /// Set the behvaiour replacer to the ProtoBuf Behaviour Replacer for the correct mapping of WCF enums to ProtoBuf enums.
        /// </summary>
        private void SetBehaviourReplacerForAssignerProtoBufEnumMapping()
        {
            this.channel.BehaviorReplacer = new ProtoBufBehaviourReplacer();
        }

        #endregion General purpose methods for sending commands to whichever controllers we are connected to

        #region Utilities

        /// <summary>
        /// To string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return "{" + this.ServerLocationFromClient.ToString() + "-" + this.connectionInfo.ClientDetails.EndpointMachineName + "}";
        }

        /// <summary>
        /// Handle the host network informaion changing event.
        /// </summary>
        /// <param name="sender">
        /// The host network.
        /// </param>
        /// <param name="eventArgs">
        /// The ip Address Change Event Args.
        /// </param>
        private void HostProviderHasBeenInitialised(object sender, IpAddressChangeEventArgs eventArgs)
        {
            if (!this.hostNetwork.RegisterAndGetCurrentIpAddress(this.HostNetworkInformationChanged, out var newIpAddress))
            {
                this.traceSource.TraceEvent(TraceEventType.Error, 0, "HostProviderHasBeenInitialised: registration failed.");
                return;
            }

            // The handler is detached only after registration succeeds, so a later failed
            // initialisation can still retry. The change is then applied straight away because
            // registration only covers future changes.
            this.hostNetwork.HostProviderInitialised -= this.HostProviderHasBeenInitialised;
            this.HostNetworkInformationChanged(sender, eventArgs);
        }

        /// <summary>
        /// Handle the host network informaion changing event.
        /// </summary>
        /// <param name="sender">
        /// The host network.
        /// </param>
        /// <param name="eventArgs">
        /// The ip Address Change Event Args.
        /// </param>
        private void HostNetworkInformationChanged(object sender, IpAddressChangeEventArgs eventArgs)
        {
            this.connectionInfo.ClientDetails.EndPointIpAddress = eventArgs.NewIpAddress;
        }

        /// <summary>
        /// Add the Assigner Terminal commands at the given level
        /// </summary>
        /// <param name="level"></param>
        public void AddTerminalCommands(CmdLevel level)
        {
            level.AddCmd(new Cmd("Show", "Show information about the connection", this.Show));
            level.AddCmd(new Cmd("RESyncInterval", "<seconds> Change the client resynchronise interval", this.SaveInputTimeMs));
            // ServerTicks takes a mandatory integer that is added straight to the current offset.
            level.AddCmd(new Cmd("ServerTicks", "<ticks> Add some ticks to the server tick offset", this.AddServerTicks, new MandatoryArgument("ticks", "Ticks to add to the server tick offset")));
        }

        /// <summary>
        /// Add the given number of ticks to the server tick offset
        /// </summary>
        /// <param name="userArgs"></param>
        private void AddServerTicks(UserArgumentValues userArgs)
        {
            userArgs.GetInt32ValueForArgument("ticks", out var ticksToAdd);
            // Diagnostic adjustment; the value is lost at the next successful sync, when the
            // offset is recalculated.
            this.serverTicksOffset += ticksToAdd;
        }

        /// <summary>
        /// Display Assigner client information on the `Show` terminal command
        /// </summary>
        private void Show()
        {
            Console.WriteLine("Information on assigner client:");
            this.Show("  ");
        }

        /// <summary>
        /// Add some extra details to a string
        /// </summary>
        /// <param name="preamble">start of line</param>
        public void Show(string preamble)
        {
            Console.WriteLine("{0}Server tick offset {1}", preamble, this.serverTicksOffset);
            Console.WriteLine("{0}Resych after {1}",preamble, this.nextSync);
            Console.WriteLine("{0}Service version {1} (returned service version {2})", preamble, this.serviceVersion?.ToString(CultureInfo.InvariantCulture) ?? "Not Set", this.ServiceVersion);
            Console.WriteLine("{0}Part of multi-FPP console {1}", preamble, NetworkGroupManager.Instance.PartOfMultiFppSystem());

            Console.WriteLine("{0}Batcher information:", preamble);
            this.batcher.Show("    " + preamble);

            Console.WriteLine("{0}Duplex client status:", preamble);
            this.channel.Show("    " + preamble);

            Console.WriteLine("{0}Connection information:", preamble);
            this.connectionInfo.Show("    " + preamble);
        }

        /// <summary>
        /// Params will haveved resync time
        /// </summary>
        private void SaveInputTimeMs()
        {
            int newTime = Singleton<Interp>.Instance.GetInt();

            this.SetResynchroniseTime(TimeSpan.FromSeconds(newTime));
        }

        /// <summary>
        /// Set a new syncrhonisation time.
        /// </summary>
        /// <param name="syncTime">The new resynch time</param>
        private void SetResynchroniseTime(TimeSpan syncTime)
        {
            this.nextSync = syncTime;
            // Restarts the pending one-shot timer with the new interval measured from now. The
            // RESyncInterval command supplies this value in seconds.
            this.synchroniseTimer.Change(this.nextSync, Timeout.InfiniteTimeSpan);
        }

        #endregion Utilities

        /// <summary>
        /// Our multi threaded batcher class.
        /// </summary>
        private class InputBatcher
        {
            #region Constants

            /// <summary>
            /// The target batch size, this size will only be achieved if enough requests
            /// are being sent.
            /// </summary>
            private const int targetBatchSize = 100;

            /// <summary>
            /// The time (ms) after the input timeout has been enabled before
            /// stale inputs are checked for.
            /// </summary>
            private const int maxAgeMs = 60000;

            #endregion Constants

            #region Fields

            /// <summary>
            /// The person who is going to send the messages to the server.
            /// </summary>
            private readonly AssignerClient assignerClient;

            /// <summary>
            /// An event which is used to send the loop to the next stage of processing
            /// when the lock-set/lock-release cycle ends.
            /// </summary>
            private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);

            /// <summary>
            /// The object used for locking.
            /// </summary>
            private readonly object lockObject = new object();

            /// <summary>
            /// The current list that items are being added to.
            /// </summary>
            private List<AssignerBatchElem> currentList;

            /// <summary>
            /// The tick count (ms) at which the input timeout was last enabled.
            /// </summary>
            private int currentTimeoutMs;

            /// <summary>
            /// Whether the input timeout is enabled.
            /// </summary>
            private volatile bool inputTimeoutEnabled = true;

            /// <summary>
            /// The queue of lists of Batch Elements awiting sending to the server
            /// </summary>
            private Queue<List<AssignerBatchElem>> lists = new Queue<List<AssignerBatchElem>>();

            /// <summary>
            /// The tracesource
            /// </summary>
            private readonly SeverityTraceSource traceSource;

            /// <summary>
            /// The current input timeout (ms)
            /// </summary>
            private int? inputTimeoutMs;

            #endregion Fields

            #region Construction and destruction

            /// <summary>
            /// Initializes a new instance of the <see cref="InputBatcher"/> class.
            /// </summary>
            /// <param name="assignerClient">The assigner client.</param>
            /// <param name="traceSource"> The TraceSource </param>
            public InputBatcher(AssignerClient assignerClient, SeverityTraceSource traceSource)
            {
                this.assignerClient = assignerClient;
                this.traceSource = traceSource;

                Thread thread = new Thread(this.SendBatchesLoop)
                {
                    IsBackground = true,
                    Name = string.Format(CultureInfo.InvariantCulture, "Assigner Input Batcher for \"{0}\"", assignerClient.connectionInfo.ServerLocation),
                    Priority = ThreadPriority.AboveNormal
                };

                thread.Start();

                ThreadManager.Add(thread);
            }

            #endregion Construction and destruction

            #region Public methods

            /// <summary>
            /// Disables the input timeout.
            /// </summary>
            public void DisableInputTimeout()
            {
                this.inputTimeoutEnabled = false;
            }

            /// <summary>
            /// Enables the input timeout after delay.
            /// </summary>
            public void EnableInputTimeoutAfterDelay()
            {
                // This restarts the 60 s grace period. Stale-input checks and AddTime stamping
                // stay off until maxAgeMs has passed since this call.
                this.currentTimeoutMs = Environment.TickCount;
                this.inputTimeoutEnabled = true;
            }

            /// <summary>
            /// Size of input timeout (ms)
            /// </summary>
            /// <param name="newInputTimeoutMs"></param>
            public void SetInputTimeout(int? newInputTimeoutMs)
            {
                this.inputTimeoutMs = newInputTimeoutMs;
            }

            /// <summary>
            /// Adds the specified element and appends it to the current list.
            /// When the list is full
            /// it is moved to the queue of lists waiting to be processed.
            /// </summary>
            /// <param name="element">
            /// The element.
            /// </param>
            public void Insert(AssignerBatchElem element)
            {
                // AddTime is stamped only while a timeout is set, the timeout is enabled, and more
                // than maxAgeMs (60000 ms) has passed since it was last enabled. Otherwise AddTime
                // keeps whatever value the element already held. This stamp uses the 64-bit tick
                // base, but the enable-time comparison uses the 32-bit Environment.TickCount.
                if (this.inputTimeoutMs.HasValue && this.inputTimeoutEnabled && Environment.TickCount > this.currentTimeoutMs + maxAgeMs)
                {
                    // Time stamp: use same base as is used in making the sequence numbers.
                    element.AddTime = (long)EnvironmentEx.TickCount64;
                }
                lock (this.lockObject)
                {
                    // A list is moved to the queue only when the next element arrives, so a list
                    // can sit at exactly targetBatchSize (100) until either another Insert or the
                    // send loop picks it up.
                    if (this.currentList != null && this.currentList.Count >= targetBatchSize)
                    {
                        this.lists.Enqueue(this.currentList);
                        this.currentList = null;
                    }

                    if (this.currentList == null)
                    {
                        this.currentList = new List<AssignerBatchElem>();
                    }

                    this.currentList.Add(element);
                    this.autoResetEvent.Set();
                }
            }

            #endregion Public methods

            #region Methods

            /// <summary>
            /// Loops continuously - sending lists of requests to the assigner servcie.
            /// </summary>
            private void SendBatchesLoop()
            {
                ThreadManager.Add((string)null);

                // This is the batcher thread's only exit condition; nothing else stops the thread,
                // and it is marked IsBackground so it does not keep the process alive.
                while (!LifetimeManagement.ApplicationIsShuttingDown)
                {
                    try
                    {
                        // AutoResetEvent merges several Set calls into a single wake-up. That is
                        // enough here because each wake-up drains everything that is pending.
                        this.autoResetEvent.WaitOne();

                        Queue<List<AssignerBatchElem>> localLists = null;

                        List<AssignerBatchElem> remainingList;
                        List<AssignerBatchElem> localList;
                        lock (this.lockObject)
                        {
                            if (this.lists.Count > 0)
                            {
                                // The whole queue is swapped out under the lock, so sending
                                // happens outside lockObject and Insert never waits on a network
                                // call.
                                localLists = this.lists;
                                this.lists = new Queue<List<AssignerBatchElem>>();
                            }

                            // The partly filled current list is also taken, so anything below
                            // targetBatchSize is still sent on this wake-up rather than waiting
                            // for the list to fill.
                            remainingList = this.currentList;
                            this.currentList = null;
                        }

                        // Full queued lists are drained first, and the partial list taken above
                        // goes last. This keeps batches in the order they were inserted. The loop
                        // ends once both are used up and localList comes back null.
                        do
                        {
                            if (localLists != null && localLists.Count > 0)
                            {
                                localList = localLists.Dequeue();
                            }
                            else
                            {
                                localList = remainingList;
                                remainingList = null;
                            }

                            if (localList != null)
                            {
                                try
                                {
                                    lock (this.assignerClient.channel)
                                    {
                                        if (this.assignerClient.ConnectedAndSubscribed())
                                        {
                                            // This branch is chosen by the enable state and the 60
                                            // s delay, but stale filtering only runs when
                                            // inputTimeoutMs is also set. With a null timeout, the
                                            // list is sent unfiltered but still goes through the
                                            // Count check.
                                            if (this.inputTimeoutEnabled && Environment.TickCount > this.currentTimeoutMs + maxAgeMs)
                                            {
                                                if (this.inputTimeoutMs != null)
                                                {
                                                    var notStaleBatchElements = new List<AssignerBatchElem>();
                                                    foreach (var staleElement in localList)
                                                    {
                                                        // Only SendProxyInputBatchElem entries are dropped
                                                        // as stale; assignment and proxy create/expire
                                                        // elements always go through. For example, with
                                                        // inputTimeoutMs 1000 and AddTime 5000, an input
                                                        // still waiting at tick 6001 is discarded.
                                                        if ((staleElement is SendProxyInputBatchElem) && (staleElement.AddTime + this.inputTimeoutMs < (long)EnvironmentEx.TickCount64))
                                                        {
                                                            // too old, just free elements
                                                            var age = (long)EnvironmentEx.TickCount64 - staleElement.AddTime;
                                                            // The age is in milliseconds but is passed to
                                                            // TimeSpan.FromTicks, so the printed seconds do not
                                                            // match the real wait.
                                                            this.traceSource.TraceEvent(TraceEventType.Error, 0, "Discarding stale element {0} which has been waiting {1:ss\\.fff} seconds to be sent", staleElement, TimeSpan.FromTicks(age));
                                                            (staleElement as MemoryPool.IMemoryPoolable)?.Free();
                                                            continue;
                                                        }

                                                        // Update AddTime to reduce latency for fast inputs
                                                        staleElement.AddTime = (long)EnvironmentEx.TickCount64 + this.assignerClient.serverTicksOffset;
                                                        notStaleBatchElements.Add(staleElement);
                                                    }

                                                    localList = notStaleBatchElements;
                                                }

                                                if (localList.Count > 0)
                                                {
                                                    lock (this.assignerClient.channel.ClientLock)
                                                    {
                                                        this.assignerClient.channel.Client.BatchInput(this.assignerClient.connectionInfo.ClientDetails.InstanceId, new AssignerBatchSend(localList));
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                lock (this.assignerClient.channel.ClientLock)
                                                {
                                                    this.assignerClient.channel.Client.BatchInput(
                                                        this.assignerClient.connectionInfo.ClientDetails.InstanceId,
                                                        new AssignerBatchSend(localList));
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    this.traceSource.TraceEvent(
                                        TraceEventType.Error,
                                        0,
                                        "Failed to send batch of {0} items because {1}",
                                        localList.Count,
                                        ex);
                                }

                                // Every element of the list goes back to the pool after the send
                                // attempt, whether it succeeded, threw, or was skipped because the
                                // client was not subscribed. A batch that cannot be sent is lost,
                                // not retried. Stale elements were already freed above and do not
                                // reach this list.
                                foreach (var elem in localList)
                                {
                                    (elem as MemoryPool.IMemoryPoolable)?.Free();
                                }

                                Thread.Yield();
                            }
                        } while (localList != null);
                    }
                    catch (Exception ex)
                    {
                        this.traceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", ex);
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // When unhandled exceptions are meant to end the process, rethrowing
                            // here kills the batcher thread. Otherwise the loop traces the error
                            // and keeps running.
                            throw;
                        }
                    }

                    Thread.Yield();
                }
            }

            /// <summary>
            /// Show
            /// </summary>
            /// <param name="preamble"></param>
            public void Show(string preamble)
            {
                Console.WriteLine("{0}Input timeout {1}", preamble, this.inputTimeoutMs.HasValue ? $"{this.inputTimeoutMs}ms" : "No input timeout");
                Console.WriteLine("{0}Input timeout enabled {1}",preamble, this.inputTimeoutEnabled);

                lock (this.lockObject)
                {
                    Console.WriteLine("{0}Queue depth {1}", preamble, this.lists.Count);
                    Console.WriteLine("{0}List length {1}",preamble, this.currentList?.Count.ToString() ?? "No list");
                }
            }

            #endregion Methods
        }

        #region EventArgs objects
        /// <summary>
        /// These args are raised from the reassignment pool task, once with ReassignmentInProgress
        /// true and then always once with false, even if reassignment throws.
        /// </summary>
        public class ClientReassignmentInfoEventArgs : EventArgs
        {
            public bool ConnectedLocally { get; set; }

            public bool ReassignmentInProgress { get; set; }
        }

        public class ConnectionChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Gets or sets the address of the controller being added
            /// </summary>
            public string Address { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether we are connected or not
            /// </summary>
            public bool Connected { get; set; }

            /// <summary>
            /// Gets or sets the MAC address of the endpoint
            /// </summary>
            public string EndpointMacAddress { get; set; }
        }
        #endregion
    }
}
