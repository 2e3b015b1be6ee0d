using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.UtilsLib;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace PRIRORA.ModalDialogLib.Network
{
    /// <summary>
    /// A modal dialog manager that supports context-independent modal dialogs - dialogs that persist across process termination and multiple machines.
    /// </summary>
    public class NetworkModalDialogManager : ModalDialogManager, IModalDialogServiceCallback
    {
        // For network dialog list messages, sequence number
        private int m_seqNo = 0;
        /// <summary>
        /// Replaced in full each time a list arrives, and read only while Lock is held.
        /// </summary>
        private readonly List<DialogData> m_remoteDialogData = new List<DialogData>();

        private readonly NetworkClient m_client;
        private Int32 m_lastSeqNoRxd = 0;

        // Queue to use to offload tasks taken out of ModalDialogManager lock.
        private readonly PcActionQueue m_taskQueue = null;

        /// <summary>
        /// Creates a single Modal Dialog Manager to manage local and network based dialogs.
        /// 
        /// Registers for updates to changes in NetworkModalDialogManager's own network connection state changed events.
        /// </summary>
        /// <param name="displays"></param>
        public NetworkModalDialogManager(IModalDialogDisplay[] displays, ComponentType compType)
            : base(displays)
        {
            // Initialize the fields used by base class.
            IdentData = new ClientIdentification(compType, NetworkGroupManager.Instance.GetNetworkGroup());

            // Create the task queue
            m_taskQueue = new PcActionQueue(compType + " Modal Dialog Manager Send Requests", s_trace, ThreadPriority.Normal);

            // Create the network client.
            m_client = new NetworkClient(this, ConnectionUtilities.MyAudioServerType());

            // Subscribe and the first upload happen from this handler, not from the constructor.
            m_client.ManagedClient.ConnectionStateHasChanged += OnClientConnectionStateChanged;
        }

        void IModalDialogServiceCallback.ReturnDialogs(DialogListData dialogListData)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetworkModalDialogManager.ReturnDialogs");

                s_trace.TraceEvent(TraceEventType.Verbose, 0, "ReturnDialogs called with {0}", dialogListData);

                // Ignore dialog list messages from myself,
                // otherwise process the message
                if (dialogListData.SourceId != IdentData.ClientGuid)
                {
                    // The relay echoes every update back to all clients, sender included; without
                    // this check a client would apply its own list as remote dialogs.
                    HandleRemoteDialogData(dialogListData);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("ReturnDialogs: Encountered exception: {0}", ex));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        void IModalDialogServiceCallback.ReturnResponse(DialogResponseData responseData)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("NetworkModalDialogManager.ReturnResponse");

                HandleLocalDialogResponse(responseData);
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("ReturnResponse: Encountered exception: {0}", ex));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Queues up a task to serialize the local modal dialog data and send it to the server
        /// Note: Must already own lock when calling this method.
        /// </summary>
        private void SendDialogsToServer()
        {
            // Extract local dialog data before queueing task.
            List<DialogData> localDialogs = GetAllLocalDialogData();

            // Queue a task to send out the dialogs to server.
            // Do it with a task because this may get called from the lock in on connection status changed events,
            // and we don't want to block on sending to the server (even if it is probably super fast on local net)
            m_taskQueue.EnqueueTask(() => DoSendDialogsToServer(new DialogListData(IdentData.ClientGuid, m_seqNo++, localDialogs)));
        }

        /// <summary>
        /// Called to on-thread to send the request.
        /// </summary>
        /// <param name="data"></param>
        private void DoSendDialogsToServer(DialogListData data)
        {
            // The outer lock on ManagedClient keeps a send from overlapping the Subscribe call
            // made during a connection change.
            lock (m_client.ManagedClient)
            {
                if (m_client.ManagedClient.Connected())
                {
                    try
                    {
                        lock (m_client.ManagedClient.ClientLock)
                        {
                            m_client.ManagedClient.Client.UpdateDialogs(IdentData, data);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Send failures are traced and dropped; the next connection change sends
                        // the full list again.
                        s_trace.TraceEvent(TraceEventType.Information, 0, "SendDialogsToServer encountered WCF exception {0}", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Called on-thread to send the request.
        /// </summary>
        /// <param name="responseData"></param>
        private void DoSendDialogResponseToServer(DialogResponseData responseData)
        {
            lock (m_client.ManagedClient)
            {
                if (m_client.ManagedClient.Connected())
                {
                    try
                    {
                        lock (m_client.ManagedClient.ClientLock)
                        {
                            m_client.ManagedClient.Client.DialogResponse(IdentData, responseData);
                        }
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "SendDialogResponseToServer encountered WCF exception {0}", ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Handle a DialogListData as just received from a server.
        /// </summary>
        /// <param name="serverDialogData"></param>
        private void HandleRemoteDialogData(DialogListData serverDialogData)
        {
            // Lock for clear list, populate list, and update display.            
            lock (Lock)
            {
                // Lists are applied in arrival order without checking the sequence number, so the
                // newest arrival wins.
                m_lastSeqNoRxd = serverDialogData.SeqNo;

                s_trace.TraceEvent(TraceEventType.Verbose, 0, "HandleRemoteDialogs with seq no {0}", serverDialogData.SeqNo);

                // The list is cleared and then refilled under Lock, so the display never sees a
                // half-updated list.
                m_remoteDialogData.Clear();
                m_remoteDialogData.AddRange(FilterRemoteData(serverDialogData));

                UpdateDisplay();
            }
        }
        
        /// <summary>
        /// Filter the passed DialogListData to the dialogs relevant to this client.
        /// </summary>
        /// <param name="dlg"></param>
        /// <returns></returns>
        private List<DialogData> FilterRemoteData(DialogListData dlg)
        {
            var remoteDialogs = new List<DialogData>();

            foreach (var data in dlg.Dialogs)
            {
                // 1. Skip dialogs that were created by this client
                if (data.SourceId == IdentData.ClientGuid)
                {
                    continue;
                }

                // 2. Is the dialog for our group?
                if (data.DialogDisplayScope == NetworkDisplayScope.Group && !string.Equals(data.CreationNetworkGroupName, IdentData.NetworkGroupName))
                {
                    continue;
                }

                // 3. Is it for our machine?
                if (data.DialogDisplayScope == NetworkDisplayScope.IP && !string.Equals(data.CreationIpAddress, IdentData.IpAddr))
                {
                    continue;
                }

                // 4. Is our IP in the list of IP addresses to display this as
                if (data.DialogDisplayScope == NetworkDisplayScope.IpList && !data.IpAddressList.Contains(IdentData.IpAddr))
                {
                    continue;
                }

                // 5. Is it for the right component type?
                if (!data.IsTargetedToComponent(IdentData.CompType))
                {
                    continue;
                }

                remoteDialogs.Add(data);
            }

            return remoteDialogs;
        }

        /// <summary>
        /// Called when the client state changes (connection succeeds or is lost, etc.)
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="args">Not used.</param>
        private void OnClientConnectionStateChanged(object sender, ConnectionStateChangedEventArgs args)
        {
            bool sendUpdateToServer = false;

            // Do all the wcf stuff in one lock
            lock (m_client.ManagedClient)
            {
                try
                {
                    // The IP is refreshed on every state change because IP-scoped filtering and
                    // button hiding compare against it.
                    IdentData.UpdateIpAddr(Singleton<HostNetworkInfo>.Instance.GetMainIpAddress());                    

                    if (m_client.ManagedClient.Connected())
                    {
                        // Subscribe to dialog updates from the front end - which kicks off dialog updates back to this NetworkModalDialogManager
                        lock (m_client.ManagedClient.ClientLock)
                        {
                            // Subscribe is sent before our dialogs, so the relay already has our
                            // context when our update arrives.
                            m_client.ManagedClient.Client.Subscribe(IdentData);
                        }

                        // Need to send an update to server once we are done inside client lock.
                        sendUpdateToServer = true;
                    }
                    else
                    {
                        // if disconnected, take down dialogs driven by the server
                        HandleRemoteDialogData(new DialogListData(Guid.Empty, 0, new List<DialogData>()));
                    }
                }
                catch (Exception ex)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "OnClientConnectionStateChanged: Exception {0}", ex);
                }
            }

            // Sending happens after the ManagedClient lock is released, so Lock and the client
            // lock are never held together here.
            if (sendUpdateToServer)
            {
                lock (Lock)
                {
                    SendDialogsToServer();
                }
            }
        }

        #region Overrides of ModalDialogManager

        protected override void Update()
        {
            UpdateDisplay();
            // Every local change is uploaded in full, since the relay replaces this client's set
            // rather than merging it.
            SendDialogsToServer();
        }
        
        protected override DisplayData CreateDisplayData(DialogData dialogData)
        {
            bool hideButtons = false;

            // If this is not our machine and the button scope is group or global,
            // we should not allow the button affecting the response to be clicked by that dialog's targeted machines.
            if (!string.Equals(IdentData.IpAddr, dialogData.CreationIpAddress) && 
                (dialogData.ButtonDisplayScope == NetworkDisplayScope.Group || dialogData.ButtonDisplayScope == NetworkDisplayScope.Global))
            {
                // Not our machine that generated the dialog; hide the buttons.
                hideButtons = true;
            }

            return new DisplayData(dialogData)
            {
                HideButtons = hideButtons
            };
        }

        protected override DialogData GetCurrentDialogToDisplay()
        {
            DialogData dialog = null;
            
            // First check local dictionary
            dialog = GetHighestPriorityDialog(GetAllLocalDialogData());

            // If none found check remote dictionary
            if (dialog == null)
            {
                dialog = GetHighestPriorityDialog(m_remoteDialogData);
            }

            s_trace.TraceEvent(TraceEventType.Verbose, 0, "GetCurrentDialogToDisplay returns dialog {0}", dialog == null ? "NONE" : dialog.ToString());

            return dialog;
        }

        /// <summary>
        /// This method supplies a callback for use by IModalDialogDisplay
        /// display objects.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="data">Contains response data.</param>
        protected override void DisplayOnResponseCallback(object sender, DialogResponseDataEventArgs data)
        {
            DialogResponseData responseData = data.ResponseData;
            
            s_trace.TraceEvent(TraceEventType.Information, 0, "DisplayOnResponseCallback with type {0} from {1}", responseData.Type, responseData.DialogId);

            // Notify locally first -- this will return true if a locally generated dialog was found
            if (!HandleLocalDialogResponse(responseData))
            {
                // Dialog is not from this applications but from a remote application.
                // Send out over network then service will update all other clients.
                
                // Queue it up to send, so we don't block display thread.
                m_taskQueue.EnqueueTask(() => DoSendDialogResponseToServer(responseData));
            }
        }

        #endregion

        /// <summary>
        /// List info about modal dialogs.
        /// </summary>
        public override void ShowConfig()
        {
            m_client.ManagedClient.Show("MDM Network Client: ");

            Console.WriteLine("");

            lock (Lock)
            {
                Console.WriteLine("{0} Local dialogs:", LocalDialogs.Count);
                foreach (Tuple<DialogData, DialogResponse> tuple in LocalDialogs)
                {
                    Console.WriteLine("LOCAL: {0} {1}", tuple.Item1, tuple.Item2);
                }

                Console.WriteLine("{0} Remote dialogs:", m_remoteDialogData.Count);
                foreach (DialogData data in m_remoteDialogData)
                {
                    Console.WriteLine("REMOTE: {0}", data);
                }

                // m_seqNo - 1 is the last number handed out; it shows -1 before any send.
                Console.WriteLine("Last tx sequence number={0}, last rx sequence number={1}", m_seqNo - 1, m_lastSeqNoRxd);
            }
        }
    }
}
