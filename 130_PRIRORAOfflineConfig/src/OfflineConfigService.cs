/*
 * Runs as a single-instance WCF service to which remote clients subscribe, one per ClientDataType,
 * and through which local code can pull data from those clients or push data to them. Subscribe
 * admits a client only if its network info passes CheckClientNetworkGroupInfo. It then stores the
 * operation context keyed by data type and hooks the session channel's Faulted and Closing events,
 * so the entry is dropped when the session ends. The public Get and Set methods look up the client
 * by type under m_clientsLock and call it over the duplex callback channel while still holding the
 * lock. ClientSubscribed and ClientDisconnected are also raised inside the lock, so other callers
 * wait while the handlers run.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig.Network;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;



namespace PRIRORA.OfflineConfig
{
    /// <summary>
    /// InstanceContextMode.Single makes every session share this one object, so the client table
    /// and its lock are shared by all callers.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class OfflineConfigService : KeepAliveService, IOfflineConfigService
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("OfflineConfigService", SourceLevels.Warning);
        /// <summary>
        /// This machine's own network group, rank and index, captured once at construction and
        /// compared against each subscriber's info.
        /// </summary>
        private readonly NetworkInfo m_myNetInfo;
        /// <summary>
        /// Keyed by data type, so the table holds at most one client per type; SubscriberData keeps
        /// the client's operation context and channel.
        /// </summary>
        private readonly Dictionary<ClientDataType, SubscriberData> m_clients =
            new Dictionary<ClientDataType, SubscriberData>();
        private readonly Object m_clientsLock = new object();

        #region Events
        public event EventHandler<SubscriberEventArgs> ClientSubscribed;
        public event EventHandler<SubscriberEventArgs> ClientDisconnected;
        #endregion

        public OfflineConfigService() : base()
        {
            m_myNetInfo = new NetworkInfo(
                NetworkGroupManager.Instance.GetNetworkGroup(),
                NetworkGroupManager.Instance.GetMachineRank(),
                NetworkGroupManager.Instance.GetNetworkIndex(),
                NetworkGroupManager.Instance.GetPartOfMainControlSurface());
        }
        #region IOfflineConfigService

        public Memento GetClientMemento(ClientDataType clientType)
        {
            try
            {
                lock (m_clientsLock)
                {
                    SubscriberData client = m_clients.Values.FirstOrDefault(c => c.DataType == clientType);
                    if (client != null)
                    {
                        // A synchronous call to the remote client made inside the lock; any
                        // exception, including a communication failure, is traced and the method
                        // returns null.
                        return client.Context.GetCallbackChannel<IOfflineConfigServiceCallback>().Export();
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetClientMemento failed: {0}", e);
            }
            return null;
        }

        public void SetClientMemento(ClientDataType clientType, Memento memento)
        {
            try
            {
                lock (m_clientsLock)
                {
                    SubscriberData client = m_clients.Values.FirstOrDefault(c => c.DataType == clientType);
                    if (client != null)
                    {
                        // Unlike the getters, this method traces and rethrows both a false import
                        // result and any exception, so the caller learns that the import failed.
                        // When no client of that type is subscribed, the call does nothing.
                        if (!client.Context.GetCallbackChannel<IOfflineConfigServiceCallback>().Import(memento))
                        {
                            throw new InvalidOperationException("Remote client failed to import data");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetClientMemento failed: {0}", e);
                throw;
            }
        }

        public string GetClientFileExtension(ClientDataType clientType)
        {
            try
            {
                lock (m_clientsLock)
                {
                    SubscriberData client = m_clients.Values.FirstOrDefault(c => c.DataType == clientType);
                    if (client != null)
                    {
                        // Returns null when no client matches or the callback throws.
                        return client.Context.GetCallbackChannel<IOfflineConfigServiceCallback>().GetFileExtension();
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetClientFileExtension failed: {0}", e);
            }
            return null;
        }

        public string GetClientName(ClientDataType clientType)
        {
            try
            {
                lock (m_clientsLock)
                {
                    SubscriberData client = m_clients.Values.FirstOrDefault(c => c.DataType == clientType);
                    if (client != null)
                    {
                        return client.Context.GetCallbackChannel<IOfflineConfigServiceCallback>().GetName();
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetClientName failed: {0}", e);
            }
            // Returns the literal "ERROR" rather than null when no client matches or the call
            // fails; ShowClientsCmd prints the value as is.
            return "ERROR";
        }

        public List<ClientDataType> GetSubscribedClientTypes()
        {
            try
            {
                lock (m_clientsLock)
                {
                    // Copies the types into a new list under the lock so the caller can enumerate
                    // it after the lock is released.
                    return m_clients.Values.ToList().Select(c => c.DataType).ToList();
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "GetRegisteredClientTypes failed: {0}", e);
                return new List<ClientDataType>();
            }
        }

        // IOfflineConfigService client management below

        void IOfflineConfigService.Subscribe(Guid clientId, ClientDataType clientDataType, NetworkInfo netInfo)
        {
            try
            {
                // Names the current thread for debugging; the finally block clears the name on
                // every exit path.
                ThreadManager.AddAndSetDebugName("OfflineConfigService.Subscribe");
                lock (m_clientsLock)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        "Subscribe called by Client type {0} with Id {1}, net info \"{2}\"",
                        clientDataType, clientId, netInfo);
                    // A rejected client just returns with no error sent back to it;
                    // CheckClientNetworkGroupInfo traces the rejection as a warning.
                    if (!CheckClientNetworkGroupInfo(netInfo))
                    {
                        return;
                    }
                    if (!m_clients.ContainsKey(clientDataType))
                    {
                        // OperationContext.Current is the context of this Subscribe call, and it
                        // holds the callback channel used later to reach the client.
                        SubscriberData clientData = new SubscriberData(clientId, clientDataType, OperationContext.Current);
                        m_clients.Add(clientDataType, clientData);
                        // Both handlers remove the entry by session id, so whichever event fires
                        // first removes it and the second finds nothing.
                        clientData.Channel.Faulted += ChannelOnFaulted;
                        clientData.Channel.Closing += ChannelOnClosing;
                        EventHandler<SubscriberEventArgs> handler = ClientSubscribed;
                        if (handler != null)
                        {
                            // notify: client subscribed
                            handler(this, new SubscriberEventArgs { ClientType = clientDataType });
                        }
                    }
                    else
                    {
                        // A second subscriber of a type that is already present is ignored, and
                        // the first subscriber stays registered.
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            "Subscribe() called but client {0} already subscribed", clientDataType);
                    }
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, String.Format("Subscribe: Failed with {0}", e));
                // Exceptions are swallowed after tracing unless the process is configured to
                // terminate on unhandled exceptions.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private bool CheckClientNetworkGroupInfo(NetworkInfo netInfo)
        {
            // All three conditions must hold: same network group, rank Control or Backup, and
            // network index 1. Any other combination is rejected.
            if (netInfo.NetworkGroup.Equals(m_myNetInfo.NetworkGroup))
            {
                if (netInfo.Rank == MachineRank.Control || netInfo.Rank == MachineRank.Backup)
                {
                    if (netInfo.NetworkIndex == 1)
                    {
                        return true;
                    }
                }
            }
            s_trace.TraceEvent(TraceEventType.Warning, 0, "CheckClientNetworkGroupInfo: cannot subscribe client with info {0}", netInfo);
            return false;
        }

        private void ChannelOnClosing(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, "ChannelOnClosing called");
            FindAndRemoveClientWithChannel(sender as IContextChannel);
        }

        private void ChannelOnFaulted(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Warning, 0, "ChannelOnFaulted called");
            FindAndRemoveClientWithChannel(sender as IContextChannel);
        }

        private void FindAndRemoveClientWithChannel(IContextChannel channel)
        {
            lock (m_clientsLock)
            {
                // Matching by SessionId identifies the client whose channel raised the event.
                SubscriberData client = m_clients.Values.FirstOrDefault(c => c.Channel.SessionId == channel.SessionId);
                if (client != null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "FindAndRemoveClientWithChannel removing client {0}", client);
                    m_clients.Remove(client.DataType);
                    EventHandler<SubscriberEventArgs> handler = ClientDisconnected;
                    if (handler != null)
                    {
                        // notify: client disconnecting or faulted
                        handler(this, new SubscriberEventArgs { ClientType = client.DataType });
                    }
                }
            }
        }
        #endregion IOfflineConfigService
    }
}
