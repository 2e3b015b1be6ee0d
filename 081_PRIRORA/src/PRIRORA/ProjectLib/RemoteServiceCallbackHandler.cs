/*
 * Connects the project client to a remote project service over a duplex channel and implements the
 * base handler's transport hooks. Connecting starts when the client's ready state changes or when
 * asked; each connection state change either subscribes the client with its details or, when the
 * connection is down, switches the client to Browser command mode, and then reports availability
 * to the base class. Locking the managed client object serializes connection handling,
 * unsubscribing and replies, and each call on the channel also takes its ClientLock.
 */
using System;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;
using Project;

namespace PRIRORA.ProjectLib
{
    public class RemoteServiceCallbackHandler : ProjectServiceCallbackHandler
    {
        /// <summary>
        /// Sent as the Version of the subscription data.
        /// </summary>
        private const int SubscriptionVersion = 1;

        public RemoteServiceCallbackHandler(Client projectClient, NetworkComponentType myAudioServerType)
            : base(projectClient)
        {
            // This handler is passed as the callback target of the duplex channel.
            m_connectedManagedClient = new ConnectedDuplexManagedClient<IProjectService, IProjectServiceCallback>(
                this,
                myAudioServerType,
                typeof(IProjectService).ToString(),
                true,
                ServiceBinding.GetBinding());

            m_connectedManagedClient.ConnectionStateHasChanged += OnClientConnectionStateChanged;

            ProjectClient.ReadyStateChanged += OnReadyStateChanged;
        }

        public override void DisconnectFromService()
        {
            bool isConnected;

            // Unsubscribes only when connected; a failure is logged at Information level and
            // connecting is still stopped afterwards.
            lock (m_connectedManagedClient)
            {
                isConnected = m_connectedManagedClient.Connected();

                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, 
                    "DisconnectFromService called: currently {0}", isConnected ? "Connected" : "Disconnected");

                if (isConnected)
                {
                    try
                    {
                        lock (m_connectedManagedClient.ClientLock)
                            m_connectedManagedClient.Client.Unsubscribe(ProjectClient.UniqueId);
                        ProjectClient.NotifyIsUnsubscribed();
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, 
                            "DisconnectFromService: exception {0}", e);
                    }
                }
            }

            // Runs outside the lock whether or not the client was connected.
            m_connectedManagedClient.StopConnecting();
        }

        public override void ConnectToService()
        {
            m_connectedManagedClient.StartConnecting();
        }

        private void OnReadyStateChanged(object sender, EventArgs e)
        {
            // Any ready-state change starts connecting; the new state is not checked.
            ConnectToService();
        }

        private ConnectedDuplexManagedClient<IProjectService, IProjectServiceCallback> m_connectedManagedClient;

        private void OnClientConnectionStateChanged(object sender,
            ConnectionStateChangedEventArgs connectionStateArgs)
        {
            bool connected;

            lock (m_connectedManagedClient)
            {
                connected = m_connectedManagedClient.Connected();

                if (connected)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                        "OnClientConnectionStateChanged with {0} from {1}", ProjectClient.UniqueId, ProjectClient.Details);
                    try
                    {
                        // Subscription data built from the client's details and the host's main or
                        // loopback IP address.
                        var subscrip = new ClientSubscriptionData
                        {
                            AppType = ProjectClient.Details.Type,
                            MacAddr = "null",
                            IpAddr = Singleton<HostNetworkInfo>.Instance.GetMainOrLoopbackIpAddress(),
                            MachineName = ProjectClient.Details.MachineName,
                            ProcessId = ProjectClient.Details.ProcessId,
                            Version = SubscriptionVersion,
                            NetworkGroup = ProjectClient.Details.NetworkGroup,
                            NetworkIndex = ProjectClient.Details.NetworkIndex
                        };

                        lock (m_connectedManagedClient.ClientLock)
                            m_connectedManagedClient.Client.Subscribe(ProjectClient.UniqueId, subscrip);
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                            "OnClientConnectionStateChanged: exception {0}", e);
                    }
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "OnClientConnectionStateChanged: Comms down for Project Client");
                    ((IProjectClient)ProjectClient).NotifyCommandModeChange(CommandMode.Browser);
                }
            }
            // Called after the lock is released; true also resets the base status to Idle.
            CallConnectionAvailabilityChanged(connected);
        }

        protected override void SendRequestReplyToServer(ClientWorkRequest workRequest)
        {
            // The reply is sent only while connected; otherwise it is dropped after logging an
            // error.
            lock (m_connectedManagedClient)
            {
                if (m_connectedManagedClient.Connected())
                {
                    lock (m_connectedManagedClient.ClientLock)
                    {
                        m_connectedManagedClient.Client.ReturnRequestReply(ProjectClient.UniqueId, workRequest);
                    }

                }
                else
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SendRequestReplyToServer: Comms failure for Project Client");
            }
        }
    }
}
