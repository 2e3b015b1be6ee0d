/*
 * Runs one Ember+ provider. A TCP listener on a set port accepts connections, wraps each accepted
 * socket in an EmberPlusProviderClient, and keeps it in a locked list until it is closed. The
 * listener field also serves as the running flag, so the calls must come in a fixed order: Start
 * only while stopped, Stop only while running, and ChangePort only while stopped. Each accept
 * callback queues the next accept, and this chain ends once Stop closes the listener. Start and
 * Stop raise ServiceRunningChanged, and ChangePort raises ServicePortChanged.
 */
namespace EmberPlus
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    using PRIRORA.EmberPlus;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal class EmberPlusProvider : IDisposable
    {
        #region Fields

        private static readonly SeverityTraceSource s_log = new SeverityTraceSource("EmberPlusService");
        /// <summary>
        /// Set once in the constructor and never replaced; the service manager toggles its Hidden
        /// flag around Start and Stop.
        /// </summary>
        private readonly EmberPlusNode r_rootNode;
        /// <summary>
        /// Guards r_clients, which the accept callback changes on a thread-pool thread while other
        /// threads read the list or close clients.
        /// </summary>
        private readonly object ioLockObj = new object();
        private readonly List <EmberPlusProviderClient> r_clients = new List<EmberPlusProviderClient>();
            
        private int m_port;
        private TcpListener m_tcpListener;

        #endregion

        #region Constructors and Destructors

        public EmberPlusProvider(int port, EmberPlusNode rootNode)
        {
            this.PortNumber = port;
            this.r_rootNode = rootNode;
        }

        #endregion

        #region Public Properties

        internal int PortNumber
        {
            get
            {
                return this.m_port;
            }
            private set
            {
                this.m_port = value;
            }
        }

        internal EmberPlusNode RootNode
        {
            get
            {
                return this.r_rootNode;
            }
        }

        /// <summary>
        /// True exactly while a listener exists, that is, between a successful Start and the next
        /// Stop; a failed Start leaves it false.
        /// </summary>
        internal bool DeployFunction
        {
            get
            {
                return this.m_tcpListener != null;
            }
        }

        #endregion

        #region Public and internal methods

        public bool Start()
        {
            PriroraAssert.Assert(!this.DeployFunction);

            s_log.TraceEvent(TraceEventType.Information, 0, "Starting Service: {0}", this.PortNumber);
            try
            {
                // IPAddress.Any binds the port on every local interface; a port already in use
                // makes Start throw here and take the catch path.
                this.m_tcpListener = new TcpListener(IPAddress.Any, this.PortNumber);
                this.m_tcpListener.Start();
                // The listener itself is passed as the callback state, so each callback keeps
                // working on the listener it was started from even after Stop clears the field.
                this.m_tcpListener.BeginAcceptSocket(this.AcceptCallback, this.m_tcpListener);
                this.OnRunningChanged();
                return true;
            }
            catch (Exception ue)
            {
                s_log.TraceEvent(TraceEventType.Error, 0, "Start Service Failed: {0}", ue);
                // Start may have thrown after the listener was created, so the listener is stopped
                // and the field cleared; this leaves the provider in the stopped state that a
                // later Start asserts.
                this.m_tcpListener?.Stop();
                this.m_tcpListener = null;
            }

            return false;
        }

        public void Stop()
        {
            PriroraAssert.Assert(this.DeployFunction);

            s_log.TraceEvent(TraceEventType.Information, 0, "Stopping Service: {0}", this.PortNumber);
            // Clients are closed first, because stopping a TcpListener only closes the listening
            // socket and leaves sockets it already accepted open.
            this.CloseAllClients();
            try
            {
                this.m_tcpListener.Stop();
            }
            catch (Exception ue)
            {
                s_log.TraceEvent(TraceEventType.Error, 0, "Stop Service Failed: {0}", ue);
            }
            finally
            {
                // Cleared in finally, so DeployFunction reads false and the event reports false
                // even if stopping the listener threw.
                this.m_tcpListener = null;
            }
            this.OnRunningChanged();
        }

        internal void ChangePort(int num)
        {
            PriroraAssert.Assert(!this.DeployFunction);

            s_log.TraceEvent(TraceEventType.Information, 0, "Changing Service Port: Old = {0}, New = {1}", this.PortNumber, num);
            this.PortNumber = num;
            this.OnPortNumberChanged();
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can enumerate it while clients are
        /// opened or closed on other threads.
        /// </summary>
        internal IEnumerable<EmberPlusProviderClient> CopyOptions
        {
            get
            {
                IEnumerable <EmberPlusProviderClient> readOnlyElements;
                lock (this.ioLockObj)
                {
                    readOnlyElements = this.r_clients.ToList();
                }
                return readOnlyElements;
            }
        }

        internal EmberPlusProviderClient OpenClient(Socket socket)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "Opening Client: {0}", socket.RemoteEndPoint);
            EmberPlusProviderClient client = new EmberPlusProviderClient(this, socket);
            lock (this.ioLockObj)
            {
                this.r_clients.Add(client);
            }
            return client;
        }

        internal void CloseClient(EmberPlusProviderClient gewClient)
        {
            s_log.TraceEvent(TraceEventType.Information, 0, "Closing Client: {0}", gewClient.Socket.RemoteEndPoint);
            
            lock (this.ioLockObj)
            {
                this.r_clients.Remove(gewClient);
            }

            gewClient.Dispose();
        }

        #endregion

        #region Methods

        private void CloseAllClients()
        {
            lock (this.ioLockObj)
            {
                // Iterates over a copy because CloseClient removes each entry from r_clients;
                // CloseClient takes the same lock again, which a C# lock allows on the thread that
                // already holds it.
                foreach (EmberPlusProviderClient client in this.r_clients.ToList())
                {
                    this.CloseClient(client);
                }
            }
        }

        /// <summary>
        /// A stopped listener ends the pending accept with ObjectDisposedException, which quietly
        /// ends the accept loop. A SocketException is logged and the next accept is queued, unless
        /// the listener has been stopped.
        /// </summary>
        private void AcceptCallback(IAsyncResult ar)
        {
            TcpListener listener = (TcpListener)ar.AsyncState;
            Socket socket = null;

            try
            {
                // Once Stop has closed the listener, this throws ObjectDisposedException, which
                // lands in the last catch and ends the chain.
                socket = listener.EndAcceptSocket(ar);
                this.OpenClient(socket);
                // After OpenClient the socket belongs to the client, so the local is cleared; if
                // queuing the next accept then fails, the handler below does not close a socket
                // that is in use.
                socket = null;
                listener.BeginAcceptSocket(this.AcceptCallback, listener);
            }
            catch (SocketException se)
            {
                s_log.TraceEvent(TraceEventType.Error, 0, "TcpCallback_Accept Error: {0}", se);
                socket?.Close();
                try
                {
                    listener.BeginAcceptSocket(this.AcceptCallback, listener);
                }
                catch (InvalidOperationException)
                {
                    // listener stopped or closed
                }
                catch (SocketException ue)
                {
                    s_log.TraceEvent(TraceEventType.Error, 0, "TcpCallback_Accept Error: {0}", ue);
                }
            }
            catch (ObjectDisposedException)
            {
                // listener closed
            }
        }

        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            // Stop asserts that the service is running, so Dispose calls it only in that case;
            // disposing a stopped provider does nothing.
            if (this.DeployFunction)
            {
                this.Stop();
            }
        }
        
        #endregion

        #region Service Event

        internal event EventHandler <BoolValueEventArgs> ServiceRunningChanged;

        private void OnRunningChanged()
        {
            // Reports DeployFunction as it stands when the event is raised: true right after Start
            // and false right after Stop.
            this.ServiceRunningChanged?.Invoke(this, BoolValueEventArgs.GetBoolValueEventArgs(this.DeployFunction));
        }

        #endregion

        #region Port Event

        internal event EventHandler <RealValueEventArgs> ServicePortChanged;

        private void OnPortNumberChanged()
        {
            this.ServicePortChanged?.Invoke(this, new RealValueEventArgs(this.PortNumber));
        }

        #endregion
    }
}
