using PRIRORA.CmdInterp;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace PRIRORA.ModalDialogLib.Network
{
    /// <summary>
    /// Support convenience methods for creating and using a service for relaying calls
    /// on context-independent modal dialogs.
    /// </summary>
    public static class DialogService
    {
        private static bool m_serviceCreated = false;

        /// <summary>
        /// Creates a service for relaying calls on a context-independent modal dialog.
        /// </summary>
        public static void CreateService()
        {
            m_serviceCreated = true;
            // The diagnostics object registers its interpreter command in its constructor, so it
            // needs no field to stay in use.
            ModalDialogRelayService relayService = new ModalDialogRelayService();
            ModalDialogRelayDiags relayDiags = new ModalDialogRelayDiags(relayService);
            
            // One relay instance serves every client, which is why its state is guarded by locks
            // rather than being kept per call.
            new SplitSingletonManagedService<IModalDialogRelayService>(relayService, GetServiceBindings(), null).OpenService();
        }

        /// <summary>
        /// Returns the default binding objects to use for this service.
        /// </summary>
        /// <returns></returns>
        public static Binding[] GetServiceBindings()
        {
            // For now, use nettcp and netpipe bindings.  Not going cross-segment, so httpBinding not needed.

            return new Binding[] { DefaultBindings.MakeDefaultNetPipeBinding(), DefaultBindings.MakeDefaultTcpBinding() };
        }
    }

    /// <summary>
    /// Support convenience command-line access to ModalDialogRelayService
    /// </summary>
    public class ModalDialogRelayDiags
    {
        private readonly ModalDialogRelayService m_modalDialogRelayService;

        public ModalDialogRelayDiags(ModalDialogRelayService mdr)
        {
            m_modalDialogRelayService = mdr;

            InitInterpreter();
        }

        /// <summary>
        /// Adds commands to the interpreter.
        /// </summary>
        private void InitInterpreter()
        {
            Interp reader = Singleton<Interp>.Instance;
            var ll = reader.FindOrAddLevel("MODAL", "Modal dialog diagnostic");

            ll.AddCmd(new Cmd("SHOWMDR", "Show current state of modal dialog relay", ShowMdrState));
        }

        /// <summary>
        /// Basic info about state of the Modal Dialog relay service.
        /// </summary>
        private void ShowMdrState()
        {
            m_modalDialogRelayService.PrintInfo();
        }

    }
    
    /// <summary>
    /// Used to relay data between modal dialog clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ModalDialogRelayService : KeepAliveService, IModalDialogRelayService
    {
        // Number for each dialog list message sent by relay service.  Each client should update their local list when they receive a list.
        private int m_seqNo = 0;
        /// <summary>
        /// This records only the number most recently received, so a list that arrives late can set
        /// it back to a lower value.
        /// </summary>
        private int m_lastSeqNoRxd = 0;

        // Guid for messages sent by relay service.
        private readonly Guid m_thisServerGuid;

        /// <summary>
        /// Keyed by client guid, so a client that subscribes again replaces its entry instead of
        /// adding a second one.
        /// </summary>
        private readonly Dictionary<Guid, ClientConnection> m_connectedClients = new Dictionary<Guid, ClientConnection>();
        /// <summary>
        /// When both locks are held, this one is taken first, because Subscribe reads the dialog
        /// data while holding it.
        /// </summary>
        private readonly object m_lockClients = new object();
        /// <summary>
        /// Holds every client's dialogs together; each dialog is tagged by SourceId, so one
        /// sender's set can be swapped out whole.
        /// </summary>
        private readonly List<DialogData> m_allDialogData = new List<DialogData>();
        private readonly object m_lockData = new object();

        public ModalDialogRelayService()
        {
        }

        private static readonly SeverityTraceSource m_trace = new SeverityTraceSource("ModalDialogRelay", SourceLevels.Error);

        void IModalDialogRelayService.Subscribe(ClientIdentification clientId)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ModalDialogRelayService.Subscribe");

                m_trace.TraceEvent(TraceEventType.Information, 0, "Subscribe() from " + clientId);
                lock (m_lockClients)
                {
                    // The stored context is what later supplies the callback channel, so a stale
                    // context means callbacks go to a dead session.
                    ClientConnection newConn = new ClientConnection(clientId)
                    {
                        Context = OperationContext.Current
                    };

                    // If client guid is not contained in dictionary, add it
                    // If key is contained in dictionary but the client context is different, udpate the client context
                    // Otherwise don't update anything here
                    if (!m_connectedClients.ContainsKey(newConn.Id.ClientGuid))
                    {
                        // Event handlers are attached here for a new guid, and below for a
                        // replaced connection's channel.
                        m_connectedClients[newConn.Id.ClientGuid] = newConn;

                        // Attach for faulted and closing events so we can cleanup data related to the Channel
                        newConn.Channel.Faulted += ChannelOnFaulted;
                        newConn.Channel.Closing += ChannelOnClosing;
                    }
                    else if (m_connectedClients[newConn.Id.ClientGuid].Context != OperationContext.Current)
                    {
                        m_connectedClients[newConn.Id.ClientGuid] = newConn;
                        newConn.Channel.Faulted += ChannelOnFaulted;
                        newConn.Channel.Closing += ChannelOnClosing;
                        m_trace.TraceEvent(TraceEventType.Warning, 0, "Subscribe: client '{0}' already added, updating Context", newConn);
                    }

                    // A new subscriber receives the full current list at once instead of waiting
                    // for another client to change something.
                    SendDialogsToClients(m_thisServerGuid, ExtractDialogsForClients());
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed so that one client's failure cannot fault
                // the shared service instance.
                m_trace.TraceEvent(TraceEventType.Error, 0, "Subscribe threw Exception: {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void ChannelOnClosing(object sender, EventArgs eventArgs)
        {
            m_trace.TraceEvent(TraceEventType.Warning, 0, "ChannelOnClosing called");
            // Closing and Faulted can both fire for one channel; the second call finds no match
            // and does nothing.
            FindAndRemoveClientWithChannel(sender as IContextChannel);
        }

        private void ChannelOnFaulted(object sender, EventArgs eventArgs)
        {
            m_trace.TraceEvent(TraceEventType.Warning, 0, "ChannelOnFaulted called");
            FindAndRemoveClientWithChannel(sender as IContextChannel);
        }

        /// <summary>
        /// Iterates over the set of connected ClientConnection objects and removes the one whose channel's session ID matches the passed in channel
        /// </summary>
        /// <param name="channel"></param>
        private void FindAndRemoveClientWithChannel(IContextChannel channel)
        {
            lock (m_lockClients)
            {
                // Matching is by session ID because the event sender is the channel itself, not
                // the client guid.
                var client = m_connectedClients.Values.FirstOrDefault(c => c.Channel.SessionId == channel.SessionId);
                if (client != null)
                {
                    m_trace.TraceEvent(TraceEventType.Warning, 0, "FindAndRemoveClientWithChannel removing client {0}", client);
                    m_connectedClients.Remove(client.Id.ClientGuid);
                    // This runs inside the client lock and then takes the data lock, which keeps
                    // the lock order the same as in Subscribe.
                    RemoveDialogsForConnection(client);
                }
            }
        }
        void IModalDialogRelayService.UpdateDialogs(ClientIdentification client, DialogListData data)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ModalDialogueRelayService.UpdateDialogs");

                m_trace.TraceEvent(TraceEventType.Information, 0, "UpdateDialogs: called from {0} with {1} dialogs", client.LocationStr(), data.Dialogs.Count);

                List<DialogData> dialogs = new List<DialogData>();
                lock (m_lockData)
                {
                    m_lastSeqNoRxd = data.SeqNo;

                    // Each update replaces that sender's whole set, so sending an empty list
                    // clears its dialogs.
                    m_allDialogData.RemoveAll(d => d.SourceId == data.SourceId);

                    if (data.Dialogs.Any())
                    {
                        m_allDialogData.AddRange(data.Dialogs);
                    }

                    // Copies are sent out so the callbacks never enumerate the shared list after
                    // the lock is released.
                    m_allDialogData.ForEach(d => dialogs.Add(new DialogData(d)));
                }

                // The sender's guid is passed on so that the sender can recognise its own echo and
                // ignore it.
                SendDialogsToClients(data.SourceId, dialogs);
            }
            catch (Exception ex)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDialogs threw Exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IModalDialogRelayService.DialogResponse(ClientIdentification client, DialogResponseData data)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("ModalDialogRelayService.DialogResponse");

                m_trace.TraceEvent(TraceEventType.Information, 0, "DialogResponse: called from {0} with {1}", client.LocationStr(), data);

                lock (m_lockClients)
                {
                    // Every client receives every response; each one checks locally whether the
                    // dialog belongs to it.
                    foreach (ClientConnection conn in m_connectedClients.Values.ToList())
                    {
                        m_trace.TraceEvent(TraceEventType.Information, 0, "DialogResponse: About to send {0} response to client {1}", data, conn.Id.LocationStr());

                        // If channel is open, send response callback to client
                        if (conn.ChannelOpen)
                        {
                            // Each client has its own try, so one bad callback does not stop the
                            // others.
                            try
                            {
                                conn.Context.GetCallbackChannel<IModalDialogServiceCallback>().ReturnResponse(data);
                            }
                            catch (Exception ex)
                            {
                                m_trace.TraceEvent(TraceEventType.Error, 0, "DialogResponse: Exception when sending response to client {0} : {1}", conn.Id.LocationStr(), ex);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                m_trace.TraceEvent(TraceEventType.Error, 0, "DialogResponse threw Exception {0}", ex);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// List info about modal dialogs.
        /// </summary>
        public void PrintInfo()
        {
            // lock connections and display them, then lock data and display it
            lock (m_connectedClients)
            {
                // Read under a lock on the dictionary itself rather than m_lockClients, so this
                // listing does not exclude writers.
                foreach (KeyValuePair<Guid, ClientConnection> kvp in m_connectedClients)
                {
                    Console.WriteLine($"Client ID {kvp.Key} : {kvp.Value}");
                }
            }

            lock (m_lockData)
            {
                foreach (DialogData data in m_allDialogData)
                {
                    Console.WriteLine($"Dialog: {data}");
                }

                // m_seqNo has already been incremented past the last send, so m_seqNo - 1 is the
                // last sequence number sent; it shows -1 before anything has been sent.
                Console.WriteLine($"Last tx sequence number={m_seqNo - 1}, last rx sequence number={m_lastSeqNoRxd}");
            }
        }

        /// <summary>
        /// Removes dialogs that correspond to a client's guid and sends the corresponding changes out to clients.
        /// </summary>
        /// <param name="client"></param>
        private void RemoveDialogsForConnection(ClientConnection client)
        {
            List<DialogData> dialogs = new List<DialogData>();
            int removeCount;
            lock (m_lockData)
            {
                // A client's dialogs are found by its guid, which must equal the SourceId it used
                // when it sent them.
                removeCount = m_allDialogData.RemoveAll(d => d.SourceId == client.Id.ClientGuid);

                m_allDialogData.ForEach(d => dialogs.Add(new DialogData(d)));
            }

            m_trace.TraceEvent(TraceEventType.Information, 0, "RemoveDialogsForConnection: found {0} dialogs for {1}", removeCount, client);

            // Nothing is broadcast when the departing client had no dialogs.
            if (removeCount != 0)
            {
                SendDialogsToClients(m_thisServerGuid, dialogs);
            }
        }

        /// <summary>
        /// Sends a DialogListData object to all connected clients.
        /// 
        /// Assigns a sequence number to the list.
        /// </summary>
        /// <param name="senderGuid"></param>
        /// <param name="dialogs"></param>
        private void SendDialogsToClients(Guid senderGuid, List<DialogData> dialogs)
        {
            // The increment happens outside any lock, so two concurrent senders could get the same
            // number.
            int tmpSeqNo = m_seqNo++;

            m_trace.TraceEvent(TraceEventType.Information, 0, "ReturnDialogsToClients: returning dialogs with seq no {0}", tmpSeqNo);

            lock (m_lockClients)
            {
                // The loop runs over a snapshot, and each client has its own try, so one bad
                // callback does not stop the others.
                foreach (ClientConnection conn in m_connectedClients.Values.ToList())
                {
                    try
                    {
                        m_trace.TraceEvent(TraceEventType.Information, 0, "ReturnDialogsToClients: About to return {0} dialogs to client {1}", dialogs.Count(), conn.Id.LocationStr());

                        if (conn.ChannelOpen)
                        {
                            conn.Context.GetCallbackChannel<IModalDialogServiceCallback>().ReturnDialogs(new DialogListData(senderGuid, tmpSeqNo, dialogs));
                        }
                    }
                    catch (Exception ex)
                    {
                        m_trace.TraceEvent(TraceEventType.Error, 0, "ReturnDialogsToClients: Exception when returning data to client {0} : {1}", conn.Id.LocationStr(), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Extracts list of dialogs to return to clients.
        /// </summary>
        /// <returns></returns>
        private List<DialogData> ExtractDialogsForClients()
        {
            List<DialogData> filteredDialogs = new List<DialogData>();
            
            lock (m_lockData)
            {
                m_allDialogData.ForEach(d => filteredDialogs.Add(new DialogData(d)));
            }

            return filteredDialogs;
        }
    }
}
