/*
 * Keeps a single TCP client connection to a remote endpoint. A background retry thread keeps
 * trying to connect until it succeeds, and an asynchronous read loop hands the received ASCII text
 * to a registered delegate. Connect only records the target and starts the retry thread. A
 * successful connect stops the retries, starts reading and raises ConnectionStateChanged. A read
 * or write IOException, or the peer closing, calls Disconnect(true), which closes the socket and
 * restarts the retry thread at the last address that connected. The client and stream are guarded
 * by one lock object, which the nested property getters re-enter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice
{
    class SerialConnection
    {
        /// <summary>
        /// Receive buffer size in bytes. The same value is also appended to the keep-alive data and
        /// used as the millisecond wait between failed connect attempts.
        /// </summary>
        private const int IcDataBufferSize = 512;
        private AsyncCallback icReadCallback;
        private byte[] icDataBuffer;
        /// <summary>
        /// Accumulates decoded text across reads until the socket has nothing pending, so a message
        /// split over several 512-byte reads is delivered as one string.
        /// </summary>
        private StringBuilder endOfQueryBuilder;
        private Action<string> dbActionClientMessageRecieved;

        private TcpClient BmmClient;
        private NetworkStream svrClientStream;
        /// <summary>
        /// Address and port of the last successful connection; Disconnect(true) retries with these,
        /// not with the ic pair.
        /// </summary>
        private string rgClientIpString;
        private int rgClientIpPort;
        /// <summary>
        /// Address and port that the retry thread connects to, set by StartClientReconnect.
        /// </summary>
        private string icClientIpString;
        private int icClientIpPort;
        private Thread rgClientReconnect;
        /// <summary>
        /// Loop flag for the retry thread. It is cleared by StopClientReconnect, including after a
        /// successful connect, which ends the thread.
        /// </summary>
        private bool rgClientReconnectThread = false;
        /// <summary>
        /// Twelve bytes passed to the socket as its keep-alive values: the four bytes 1,0,0,0, then
        /// BitConverter's four bytes for 1024, then its four bytes for IcDataBufferSize, in the
        /// machine's byte order.
        /// </summary>
        private readonly byte[] tcpKeepAliveData = new byte[] { 1, 0, 0, 0 }.Concat( BitConverter.GetBytes(1024) ).Concat( BitConverter.GetBytes(IcDataBufferSize)).ToArray();
        /// <summary>
        /// Guards the client and stream fields. Monitor locks are re-entrant, so the locking
        /// properties can be used while this lock is already held.
        /// </summary>
        private readonly object threadLock = new object();

        private static readonly SeverityTraceSource Log = new SeverityTraceSource("SerialConnection", SourceLevels.Error);
        public event EventHandler ConnectionStateChanged;

        private void OnConnectionStateChanged()
        {
            ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
        }

        private TcpClient SvrClient
        {
            get
            {
                lock(threadLock)
                {
                    return BmmClient;
                }
            }
            set
            {
                lock(threadLock)
                {
                    BmmClient = value;
                }
            }
        }

        private NetworkStream SvrClientStream
        {
            get
            {
                lock(threadLock)
                {
                    return svrClientStream;
                }
            }
            set
            {
                lock(threadLock)
                {
                    svrClientStream = value;
                }
            }
        }

        public bool Connected
        {
            get
            {
                lock (threadLock)
                {
                    return (SvrClient != null && SvrClient.Connected && SvrClientStream != null);
                }
            }
        }

        /// <summary>
        /// Closes the stream before the client and clears both fields, tolerating either one
        /// already being null. Both callers invoke it while holding threadLock.
        /// </summary>
        private void CloseClient()
        {
            SvrClientStream?.Close();
            SvrClient?.Close();

            SvrClient = null;
            SvrClientStream = null;
            Log.TraceEvent(TraceEventType.Verbose, 0, "Destroying SerialConnection");
        }

        /// <summary>
        /// Connects only when not already connected, and returns false both on a SocketException
        /// and when a connection already exists. The socket work runs inside the lock, while
        /// keep-alive setup, the read start and the event run after it is released.
        /// </summary>
        private bool ClientConnect(string strAddr, int iPort)
        {
            bool connected = false;
            lock(threadLock)
            {
                if ( !Connected)
                {
                    try
                    {
                        Log.TraceEvent(TraceEventType.Verbose, 0, "Attempting SerialConnection: {0}:{1}", strAddr, iPort);
                        SvrClient = new TcpClient(strAddr, iPort);
                        SvrClientStream = SvrClient.GetStream();
                        rgClientIpString = strAddr;
                        rgClientIpPort = iPort;
                    }
                    catch (SocketException e)
                    {
                        Log.TraceEvent(TraceEventType.Information, 0, "Connect Connection exception: {0}", e);
                        // Clears any partly built client so Connected stays false and the retry
                        // thread tries again.
                        CloseClient();
                        return false;
                    }

                    connected = true;
                }
            }
            if ( connected )
            {
                SvrClient?.Client.IOControl(IOControlCode.KeepAliveValues, tcpKeepAliveData, null);
                // Clearing the retry flag here ends the retry loop after this successful pass.
                StopClientReconnect();
                // Starts the asynchronous read loop, which re-arms itself from ClientReadCallback.
                ReadServer();
                OnConnectionStateChanged();
                Log.TraceEvent(TraceEventType.Verbose, 0, "SerialConnection Connected: {0}:{1}", strAddr, iPort);
            }

            return connected;
        }

        /// <summary>
        /// Returns at once because the connection is made on the retry thread, so callers watch
        /// ConnectionStateChanged or Connected for the outcome.
        /// </summary>
        internal void Connect(string str, int i)
        {
            StartClientReconnect( str, i);
        }

        internal void Disconnect(bool reconnect = false)
        {
            var wasConnected = false;

            lock(threadLock)
            {
                // Counts as connected if either object exists. When neither exists, no event is
                // raised and the retry flag is left unchanged.
                wasConnected = (SvrClient != null || SvrClientStream != null);
                CloseClient();
            }
            if ( wasConnected )
            {
                OnConnectionStateChanged();
                if (reconnect)
                {
                    // Retries the last address that connected successfully.
                    StartClientReconnect( rgClientIpString, rgClientIpPort);
                }
                else
                {
                    StopClientReconnect();
                }
            }
        }

        /// <summary>
        /// Retry thread body. While not connected it tries the ic address, then waits 512 ms; while
        /// connected it only polls every 1024 ms. A failed attempt raises ConnectionStateChanged
        /// only when the previous pass saw a connection, so a drop is reported once. Example: pass
        /// 1 is connected; on pass 2 the connect fails and the event fires; on pass 3 it fails
        /// again and no event fires.
        /// </summary>
        private void ClientReconnectReason()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Serial DanteDevice KeepAlive Thread");
                var precFaultVerdLastState = false;
                while ( !LifetimeManagement.ApplicationIsShuttingDown && rgClientReconnectThread )
                {
                    var precFaultVerdCurState = Connected;
                    if ( !precFaultVerdCurState)
                    {
                        if ((icClientIpString != null) && !ClientConnect(icClientIpString, icClientIpPort) && precFaultVerdLastState)
                        {
                            OnConnectionStateChanged();
                        }

                        if (rgClientReconnectThread)
                        {
                            Thread.Sleep(IcDataBufferSize);
                        }
                    }
                    else if ( rgClientReconnectThread )
                    {
                        Thread.Sleep(1024);
                    }
                    precFaultVerdLastState = precFaultVerdCurState;
                }
            }
            catch(Exception e)
            {
                Log.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", e);
                // Rethrows only when the process is set to terminate on unhandled exceptions;
                // otherwise the thread ends after logging.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void StartClientReconnect(string strAddr, int iPort)
        {
            Log.TraceEvent(TraceEventType.Verbose, 0, "Starting SerialConnection thread to address: {0}:{1}", strAddr, iPort);
            icClientIpString = strAddr;
            icClientIpPort = iPort;
            rgClientReconnectThread = true;

            // A live thread is reused and picks up the new address on its next pass. A new thread
            // starts only if none exists or the previous one has exited.
            if ( rgClientReconnect == null || !rgClientReconnect.IsAlive )
            {
                rgClientReconnect = new Thread( ClientReconnectReason )
                {
                    IsBackground = true,
                    Name = "Serial Retry Connection",
                    Priority = ThreadPriority.Normal
                };
                rgClientReconnect.Start();
            }
        }

        private void StopClientReconnect()
        {
            // Only clears the flag; the thread exits at its next loop check, after any sleep
            // already in progress.
            rgClientReconnectThread = false;
            Log.TraceEvent(TraceEventType.Verbose, 0, "Stopping SerialConnection Retries: {0}:{1}", icClientIpString, icClientIpPort);
        }

        internal bool IsClientReconnecting()
        {
            // True when retries are enabled and a thread was ever created; it does not check that
            // the thread is still alive.
            return (rgClientReconnectThread && rgClientReconnect != null);
        }

        internal void SendData(string str)
        {
            // When there is no stream or it cannot write, the text is dropped without logging.
            var stream = SvrClientStream;
            if ( stream != null && stream.CanWrite )
            {
                try
                {
                    Log.TraceEvent(TraceEventType.Verbose, 0, "SendData: Data to Send = {0}", str);
                    // Characters outside ASCII are encoded as '?'.
                    var strMessage = Encoding.ASCII.GetBytes(str);
                    stream.Write(strMessage, 0, strMessage.Length);
                }
                catch(IOException e)
                {
                    Log.TraceEvent(TraceEventType.Information, 0, "SendData Connection Exception: {0}", e);
                    Disconnect(true);
                }
            }
        }

        private void ReadServer()
        {
            var stream = SvrClientStream;
            if ( stream == null || !stream.CanRead )
            {
                return;
            }

            // allocate space
            if ( icReadCallback == null )
            {
                icReadCallback = ClientReadCallback;
            }
            if ( icDataBuffer == null )
            {
                icDataBuffer = new byte[IcDataBufferSize];
            }
            if ( endOfQueryBuilder == null )
            {
                endOfQueryBuilder = new StringBuilder();
            }
            // Only one read is outstanding at a time: the next BeginRead is issued from
            // ClientReadCallback after this one completes, reusing the same buffer.
            try
            {
                stream.BeginRead( icDataBuffer, 0, icDataBuffer.Length, icReadCallback, null );
            }
            catch (IOException e)
            {
                Log.TraceEvent(TraceEventType.Information, 0,"ClientReading Connection Exception: {0}", e);
                Disconnect(true);
            }
        }

        private void ClientReadCallback(IAsyncResult ar)
        {
            var stream = SvrClientStream;
            if ( stream == null || !stream.CanRead )
            {
                Log.TraceEvent(TraceEventType.Error, 0, "ClientReadCallback: Invalid Client Stream");
                return;
            }

            try
            {
                // A zero-byte result means the peer closed. The connection is dropped and handed to
                // the retry thread.
                var iBytesRead = stream.EndRead(ar);
                if ( iBytesRead == 0 )
                {
                    Log.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback: Connection closed by peer");
                    Disconnect(true);
                    return;
                }
                // Read data from socket until all data is collected.
                if ( iBytesRead > 0 )
                {
                    var transmissionFromTheServer = Encoding.ASCII.GetString(icDataBuffer, 0, iBytesRead);

                    endOfQueryBuilder.Append(transmissionFromTheServer);
                }

                // Delivers only when nothing is pending and more than one character is buffered,
                // so a lone character waits for more data. Example: a 700-byte reply read as 512
                // bytes and then 188 bytes is delivered once, as 700 characters, after the second
                // read.
                if ( !stream.DataAvailable && endOfQueryBuilder.Length > 1 )
                {
                    var strAllMessages = endOfQueryBuilder.ToString();
                    Log.TraceEvent( TraceEventType.Verbose, 0,"ClientReadCallback: Received Data = {0}", strAllMessages);

                    // The delegate runs on this completion thread, before the next read is issued.
                    dbActionClientMessageRecieved?.Invoke(strAllMessages);
                    endOfQueryBuilder.Clear();
                }

                ReadServer();
            }
            catch (IOException e)
            {
                Log.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback Connection Exception: {0}", e);
                Disconnect(true);
            }
        }

        /// <summary>
        /// Replaces any previous delegate; only one receiver is held.
        /// </summary>
        public void SetClientMessageRecievedDelegate( Action<string> str)
        {
            dbActionClientMessageRecieved = str;
        }
    }
}
