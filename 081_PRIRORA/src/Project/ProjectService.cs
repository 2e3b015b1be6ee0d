/*
 * Serves the project service endpoint that showfile clients subscribe to, registering each as a
 * proxy client in the shared ProxyClientManager and routing later replies to it by session Guid.
 * Subscribe checks the client's network index against a local or remote maximum before
 * registering, and hooks the client's channel so a fault or close reports the client as down. All
 * manager access, including in-process clients added through AddAppLocalProxyClient, goes through
 * one lock. Every service operation catches and logs its own exceptions, so none reaches the
 * remote caller.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace Project
{
    /// <summary>
    /// One service instance serves every session. WCF dispatches one call at a time to it, but
    /// channel events and in-process callers arrive outside that dispatch, so manager access still
    /// takes objectLock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    class ProjectService : KeepAliveService, IProjectService
    {
        #region Public

        /// <summary>
        /// The local network group is read once here; Subscribe compares each client's group
        /// against it to decide whether the client counts as local.
        /// </summary>
        public ProjectService(ProxyClientManager clientManager)
        {
            networkGroup = NetworkGroupManager.Instance.GetNetworkGroup();
            this.clientManager = clientManager;
        }

        #region IProjectService Implementation

        int IProjectService.ProjectServiceVersion()
        {
            try
            {
                // Each operation names the thread on entry and clears the name in its finally
                // block, so the name is removed on every exit path, including after an exception.
                ThreadManager.AddAndSetDebugName("ProjectService.ProjectServiceVersion");

                return ProjectServiceVersion;     // no point checking module ID, it so old that they can't handle it, so command reports version error
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "ProjectServiceVersion threw exception: {0}", exception);
                // A negative result lets the caller tell a failed version query from the real
                // version, which is 1.
                return -1;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IProjectService.Subscribe(Guid sessionID, ClientSubscriptionData clientSubscriptionData)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectService.Subscribe");

                Trace.TraceEvent(TraceEventType.Information, 0, "Subscribe() {0}-{1}-{2} ID={3} NetGp={4} NetIndex={5} Ver={6}",
                    clientSubscriptionData.AppType,
                    clientSubscriptionData.IpAddr,
                    clientSubscriptionData.MachineName,
                    sessionID,
                    clientSubscriptionData.NetworkGroup,
                    clientSubscriptionData.NetworkIndex,
                    clientSubscriptionData.Version);

                lock (objectLock)
                {
                    // IsLocal is a plain string equality test of the client's group against the
                    // server's, so a client reporting group "A" to a server in group "A" is
                    // checked against MaxLocalClientIndex.
                    ProxyClientDetails details = new ProxyClientDetails(
                        new ClientDetails(clientSubscriptionData.AppType, clientSubscriptionData.MachineName,
                                          clientSubscriptionData.NetworkGroup,
                                          clientSubscriptionData.NetworkIndex, clientSubscriptionData.ProcessId), clientSubscriptionData.IpAddr,
                        (clientSubscriptionData.NetworkGroup.Equals(networkGroup)));

                    // Only an index above zero and up to the local or remote maximum is accepted;
                    // any other value reaches the error branch.
                    if (clientSubscriptionData.NetworkIndex > 0 && clientSubscriptionData.NetworkIndex <= (details.IsLocal ? Server.MaxLocalClientIndex : Server.MaxRemoteClientIndex))
                    {
                        // The proxy keeps the operation context of this subscribing call.
                        var client = new NetworkProxyClient(details, sessionID)
                        {
                            CurrentContext = OperationContext.Current
                        };

                        // Both events lead to UpdateClientList, so the manager hears that the
                        // client is down whether its channel faults or closes normally.
                        client.Channel.Faulted += ChannelOnFaulted;
                        client.Channel.Closing += ChannelOnClosing;
                        clientManager.AddRemoteProxyClient(client);
                    }
                    else
                    {
                        // The user sees the status bar error first; the exception below is caught
                        // by this method's own handler and only logged, so the client receives no
                        // fault.
                        StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Cannot connect showfile client from " + clientSubscriptionData.MachineName + ", its network index is misconfigured.",
                            MsgAssignerArgs.StatusMessageDuration.Long));
                        throw new InvalidOperationException("Bad client network index " + clientSubscriptionData.NetworkIndex);
                    }
                }
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Subscribe threw exception: {0}", exception);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IProjectService.Unsubscribe(Guid sessionID) // called as the program exits, to inform the server that it is quitting
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectService.Unsubscribe");

                lock (objectLock)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "Unsubscribe from ID:{0}", sessionID);

                    // Removal is keyed by session Guid alone, under the same lock as registration.
                    clientManager.UnsubscribeClient(sessionID); // method also disposes of template, and shuts duplex client down properly
                }
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Unsubscribe threw exception: {0}", exception);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IProjectService.Ping(Guid sessionID, string remoteAddress)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectService.Ping");

                // Ping only logs the call; it updates no client state.
                Trace.TraceEvent(TraceEventType.Information, 0, "Ping from ID:{0} with {1}", sessionID, remoteAddress);
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Ping threw exception: {0}", exception);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IProjectService.ReturnRequestReply(Guid sessionID, ClientWorkRequest clientWorkRequest)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ProjectService.ReturnRequestReply");

                lock (objectLock)
                {
                    Trace.TraceEvent(TraceEventType.Information, 0, "ReturnRequestReply from ID:{0} with {1}", sessionID, clientWorkRequest.Description);

                    // A reply whose session Guid matches no registered client is dropped with a
                    // warning.
                    ProxyClient proxyClient = clientManager.GetProxyClientFromGuid(sessionID);
                    if (proxyClient != null)
                        proxyClient.ReceiveRequestReply(clientWorkRequest);
                    else
                        Trace.TraceEvent(TraceEventType.Warning, 0, "ReturnRequestReply no working client with ID {0} was found!", sessionID);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, String.Format("ReturnRequestReply threw exception: {0} ", exception));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }


        #endregion IProjectService

        /// <summary>
        /// Adds a client running in this process with its callback directly, without the index
        /// check that remote subscribers go through, but under the same lock.
        /// </summary>
        public void AddAppLocalProxyClient(Client client, IProjectServiceCallback callback)
        {
            lock (objectLock)
            {
                this.clientManager.AddAppLocalProxyClient(client, callback);
            }
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Returned unchanged by ProjectServiceVersion.
        /// </summary>
        private const int ProjectServiceVersion = 1;

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ProjectService", SourceLevels.Warning);

        private readonly ProxyClientManager clientManager;

        private readonly String networkGroup;

        /// <summary>
        /// Guards every call into clientManager made from this class.
        /// </summary>
        private readonly Object objectLock = new Object();

        private void ChannelOnClosing(object sender, EventArgs eventArgs)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "ChannelOnClosing");

            UpdateClientList(sender as IContextChannel);
        }

        private void ChannelOnFaulted(object sender, EventArgs eventArgs)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, "ChannelOnFaulted");

            UpdateClientList(sender as IContextChannel);
        }

        /// <summary>
        /// The sender arrives through the 'as' cast in the event handlers, so a sender that is not
        /// an IContextChannel becomes null and is ignored.
        /// </summary>
        private void UpdateClientList(IContextChannel channel)
        {
            lock (objectLock)
            {
                if (channel != null)
                    this.clientManager.FireProxyClientCommsDown(channel);
            }
        }
        #endregion Private
    }
}
