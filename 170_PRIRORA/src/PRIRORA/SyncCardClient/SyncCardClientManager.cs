/*
 * Bridges a local sync card and a remote sync card service over a duplex client. Card events for
 * MIDI, GPI input and timecode are forwarded to the server with this process's surface ID, while
 * server calls arrive through SyncCardServiceCallbackHandler. Every outgoing call first needs a
 * surface ID and a connected client, and it takes the client object lock and then its ClientLock,
 * in that order. A subscribe call and a one-time detection notice may fail while either is
 * missing, so both are retried when the surface ID changes or the connection comes up. Console
 * commands registered with the interpreter show the server version and the client and callback
 * handler state.
 */
using System;
using System.Diagnostics;

using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

namespace PRIRORA.SyncCardClient
{
    /// <summary>
    /// Summary description for SyncCardClientManager.
    /// </summary>
    public class SyncCardClientManager {

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SyncCardClientManager");

        /// <summary>
        /// Duplex client whose callbacks go to m_callbackHandler. The client object itself is also
        /// the outer lock around every call made through it.
        /// </summary>
        private readonly ConnectedDuplexManagedClient<ISyncCardService, ISyncCardServiceCallback> m_connectedClient;
        /// <summary>
        /// Kept so the CallbackHandler command can print what the server last sent.
        /// </summary>
        private readonly SyncCardServiceCallbackHandler m_callbackHandler;
        /// <summary>
        /// Guards the check-then-subscribe on m_emulatorSubscribed, so the surface ID handler and
        /// the connection handler do not both call Subscribe for the same unsubscribed state.
        /// </summary>
        private readonly object m_emulatorLock = new object();

        /// <summary>
        /// True once Subscribe reached the server. It is cleared on disconnect so the next
        /// connection subscribes again.
        /// </summary>
        private bool m_emulatorSubscribed = false;
        /// <summary>
        /// Set once a card has been seen, so later surface ID or connection changes know they must
        /// send the detection notice.
        /// </summary>
        private bool onSyncCardDetected_hasValue = false;
        /// <summary>
        /// Set only after SyncCardDetected returned without throwing. From then on the notice is
        /// not sent again, even after a reconnect.
        /// </summary>
        private bool onSyncCardDetectedCalled = false;


        public SyncCardClientManager(ISyncCard syncCard, NetworkComponentType networkComponentType)
        {
            // The callback handler is created inline, kept in m_callbackHandler and handed to the
            // client. The service contract's type name is passed as a string.
            m_connectedClient = new ConnectedDuplexManagedClient<ISyncCardService, ISyncCardServiceCallback>(m_callbackHandler = new SyncCardServiceCallbackHandler(syncCard), networkComponentType, typeof(ISyncCardService).ToString(), false, DefaultBindings.MakeSyncCardNetPipeBinding());

            // Attached before StartConnecting so that a state change raised once connecting begins
            // reaches this handler.
            m_connectedClient.ConnectionStateHasChanged += OnConnectionStateHasChanged;

            m_connectedClient.StartConnecting();

            // A surface ID set after construction triggers the subscribe and detection retries in
            // OnSurfaceIdChanged.
            NetworkConnectionManager.Instance.SurfaceIdChanged += OnSurfaceIdChanged;
            
            syncCard.RawMidiDataArrived += OnRawMidiDataArrived;
            syncCard.GpiInputDataArrived += OnGpiInputDataArrived;
            syncCard.TimecodeDataArrived += OnTimecodeDataArrived;
            syncCard.SyncCardDetected += OnSyncCardDetected;

            // Covers a card that was already detected before the SyncCardDetected handler was
            // attached. If there is no surface ID or connection yet, the call only sets the flag,
            // and a later retry sends the notice.
            if(syncCard.SyncCardIsDetected) {
                TellServerSyncCardHasBeenDetected();
            }
            
            SetupCommands();
        }

        private void OnRawMidiDataArrived(object sender, RawMidiDataEventArgs e) {
            
            traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                "OnRawMidiDataArrived: Got raw MIDI data: {0}", e);

            // With no surface ID set yet, the MIDI data is dropped rather than queued.
            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            if (surfaceId != null) {            
                try {
                    // The outer lock keeps the Connected check and the call together, and
                    // ClientLock is then taken for the call itself. Every method here uses this
                    // same lock order.
                    lock(m_connectedClient) {
                        if(m_connectedClient.Connected()) {
                            lock(m_connectedClient.ClientLock) {
                                traceSource.TraceEvent(TraceEventType.Verbose, 0, 
                                    "OnRawMidiDataArrived: Passing MIDI data to server: {0}", e);

                                // When not connected, the data is dropped silently in the same way
                                // as with a missing surface ID.
                                m_connectedClient.Client.RawMidiDataArrived((short)surfaceId, e);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    // Failures are only traced, so the card's event never sees the exception.
                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnRawMidiDataArrived: Failed with {0}", ex);
                }
            }
        }

        private void OnGpiInputDataArrived(object sender, GpiInputDataEventArgs e) {
            
            // Same pattern as the MIDI handler: with no surface ID or no connection, the GPI input
            // is dropped.
            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            if (surfaceId != null) {            
                try {
                    lock(m_connectedClient) {
                        if(m_connectedClient.Connected()) {
                            lock(m_connectedClient.ClientLock) {
                                m_connectedClient.Client.GpiInputDataArrived((short)surfaceId, e);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnGpiInputDataArrived: Failed with {0}", ex);
                }
            }
        }
        
        private void OnTimecodeDataArrived(object sender, TimecodeDataEventArgs e) {
            
            // Same pattern again for timecode: it is dropped unless a surface ID is set and the
            // client is connected.
            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            if (surfaceId != null) {            
                try {
                    lock(m_connectedClient) {
                        if(m_connectedClient.Connected()) {
                            lock(m_connectedClient.ClientLock) {
                                m_connectedClient.Client.TimecodeDataArrived((short)surfaceId, e);
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnTimecodeDataArrived: Failed with {0}", ex);
                }
            }
        }

        private void OnSyncCardDetected(object sender, EventArgs e) {
            TellServerSyncCardHasBeenDetected();
        }
            
        private void TellServerSyncCardHasBeenDetected() {
            
            // Set before any check, so that if this attempt cannot reach the server,
            // OnSurfaceIdChanged or a reconnect will retry it.
            onSyncCardDetected_hasValue = true;

            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            if(surfaceId != null) {
                try {
                    lock(m_connectedClient) {
                        if (m_connectedClient.Connected()) {
                            lock (m_connectedClient.ClientLock) {

                                // Checked under ClientLock so that concurrent callers cannot both
                                // send the notice.
                                if(onSyncCardDetectedCalled) {
                                    return;
                                }

                                m_connectedClient.Client.SyncCardDetected((short)surfaceId);

                                // Only reached if the call did not throw. A failed call leaves the
                                // flag clear, so the next retry sends the notice again.
                                onSyncCardDetectedCalled = true;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "OnSyncCardDetected: Failed with {0}", ex);
                }
            }
        }

        /// <summary>
        /// Invoked when the client in our process has set the surface ID that this Audio Services is running on.
        /// </summary>
        private void OnSurfaceIdChanged(object sender, EventArgs e) {

            traceSource.TraceEvent(TraceEventType.Information, 0, "SurfaceIdChanged: Called...");

            // Subscribe is retried here because EmulatorSubscribe returns false for as long as no
            // surface ID is set.
            lock (m_emulatorLock) {
                if (!m_emulatorSubscribed) {
                    m_emulatorSubscribed = EmulatorSubscribe();
                }
            }

            // The detection notice is retried for the same reason, but only if a card has been
            // seen.
            if (onSyncCardDetected_hasValue) {
                TellServerSyncCardHasBeenDetected();
            }

        }

        private void OnConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs e) {

            traceSource.TraceEvent(TraceEventType.Information, 0, 
                string.Format("ClientOnConnectionStateHasChanged: {0}", e));

            // A new connection retries both the subscription and the pending detection notice.
            if (e.Connected) {
                lock (m_emulatorLock) {
                    if (!m_emulatorSubscribed) {
                        m_emulatorSubscribed = EmulatorSubscribe();
                    }
                }

                if (onSyncCardDetected_hasValue) {
                    TellServerSyncCardHasBeenDetected();
                }
            }
            else {
                // Marks the subscription as lost so the next Connected event subscribes again.
                // onSyncCardDetectedCalled is left unchanged.
                m_emulatorSubscribed = false;
            }
        }

        /// <summary>
        /// Returns true only when Subscribe returned without throwing. A missing surface ID, no
        /// connection or an exception all give false, which leaves m_emulatorSubscribed false for
        /// the next retry.
        /// </summary>
        private bool EmulatorSubscribe() {
            var surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();

            if (surfaceId != null) {
                try {
                    lock (m_connectedClient) {
                        if (m_connectedClient.Connected()) {
                            lock (m_connectedClient.ClientLock) {
                                traceSource.TraceEvent(TraceEventType.Information, 0, "Subscribe: Calling WCF subscribe.");

                                m_connectedClient.Client.Subscribe((short)surfaceId);

                                return true;
                            }
                        }
                    }
                }
                catch (Exception ex) {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "Subscribe: Failed with {0}", ex);
                }
            }

            return false;
        }

        #region Commands

        /// <remarks>
        /// Add run-time commands to this level, so these dynamically plugged
        /// in commands may also be called.
        /// </remarks>
        private void SetupCommands()
        {
            CmdLevel level = new CmdLevel("SyncCardClientManager", "Manages the Sync Card Client");

            level.AddCmd(new Cmd("Version", "Get the version of the server the AS is running", ShowVersion));
            level.AddCmd(new Cmd("Client", "Show information regarding the state of the client", ShowClient));
            level.AddCmd(new Cmd("CallbackHandler", "Show information on the callback handler; what's the server sent us", ShowCallbackHandler));
            
            // Adds the level to the shared interpreter singleton, so the three commands can be
            // called at run time.
            Singleton<Interp>.Instance.AddCmd(level);
        }

        private void ShowVersion()
        {
            // Uses the same lock order as the forwarding methods, and prints a message instead of
            // querying when not connected.
            lock (m_connectedClient)
            {
                if (m_connectedClient.Connected())
                {
                    lock (m_connectedClient.ClientLock)
                    {
                        Console.WriteLine("Server returns version {0}", m_connectedClient.Client.SyncCardServiceVersion());
                    }
                }
                else
                    Console.WriteLine("Can't get version - not connected.");
            }
        }
        
        private void ShowClient()
        {
            Console.WriteLine("Client information:");
            m_connectedClient.Show("  ");
        }

        void ShowCallbackHandler()
        {
            Console.WriteLine("Callback handler information:");
            m_callbackHandler.Show("    ");
        }
        


        #endregion

    }
}
