/*
 * Keeps a text-over-TCP link to one address and port, with a background thread that reconnects it.
 * Connect only starts the retry thread. Once the thread connects, TryConnect sets keep-alive,
 * stops the retries and arms an asynchronous read loop. Read, write and remote-close failures call
 * Disconnect with forced retries, which starts the loop again on the last connected endpoint.
 * Received bytes are decoded as ASCII, collected until the socket has no more pending data, and
 * passed to the handler set by SetDataReceivedHandler. The client and stream are shared across
 * threads through syncRoot, and ConnectionStateChanged is raised outside that lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DraneNo.IODevice;

internal class SerialConnection
{
	private const int ReadBufferSize = 512;

	private AsyncCallback readCallback;

	private byte[] readBuffer;

	/// <summary>
	/// This builder gathers the chunks of one burst of incoming data. It is cleared after each
	/// delivery to the handler.
	/// </summary>
	private StringBuilder receivedData;

	private Action<string> dataReceivedHandler;

	private TcpClient tcpClient;

	private NetworkStream networkStream;

	private string connectedAddress;

	private int connectedPort;

	/// <summary>
	/// The retry endpoint is the target for the next connection attempt. It is separate from
	/// connectedAddress/connectedPort, which record the last endpoint that actually connected.
	/// </summary>
	private string retryAddress;

	private int retryPort;

	private Thread retryThread;

	/// <summary>
	/// Only the retry thread reads this flag, and only between passes, so clearing it stops the
	/// loop after any sleep in progress.
	/// </summary>
	private bool retrying;

	/// <summary>
	/// Packs three 32-bit values (1, 1024, 512) in machine byte order into the buffer layout that
	/// the socket's KeepAliveValues control expects.
	/// </summary>
	private readonly byte[] keepAliveValues = new List<byte>().Concat(BitConverter.GetBytes(1u)).Concat(BitConverter.GetBytes(1024u)).Concat(BitConverter.GetBytes(512u))
		.ToArray();

	private readonly object syncRoot = new object();

	private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("SerialConnection", SourceLevels.Error);

	public event EventHandler ConnectionStateChanged;

	private void OnConnectionStateChanged()
	{
		this.ConnectionStateChanged?.Invoke(this, EventArgs.Empty);
	}

	private TcpClient Client
	{
		get
		{
			lock (syncRoot)
			{
				return tcpClient;
			}
		}
		set
		{
			lock (syncRoot)
			{
				tcpClient = value;
			}
		}
	}

	private NetworkStream Stream
	{
		get
		{
			lock (syncRoot)
			{
				return networkStream;
			}
		}
		set
		{
			lock (syncRoot)
			{
				networkStream = value;
			}
		}
	}

	public bool IsConnected
	{
		get
		{
			lock (syncRoot)
			{
				// Monitor locks are re-entrant, so the Client and Stream getters can take syncRoot
				// again inside this lock.
				return Client != null && Client.Connected && Stream != null;
			}
		}
	}

	private void DestroyConnection()
	{
		Stream?.Close();
		Client?.Close();
		Client = null;
		Stream = null;
		Tracer.TraceEvent(TraceEventType.Verbose, 0, "Destroying SerialConnection");
	}

	/// <summary>
	/// Returns false when a connection already exists, as well as when the connect attempt throws.
	/// After a success, keep-alive, stopping the retries, the first read and the event all run
	/// outside the lock.
	/// </summary>
	private bool TryConnect(string address, int port)
	{
		bool flag = false;
		lock (syncRoot)
		{
			if (!IsConnected)
			{
				try
				{
					Tracer.TraceEvent(TraceEventType.Verbose, 0, "Attempting SerialConnection: {0}:{1}", address, port);
					Client = new TcpClient(address, port);
					Stream = Client.GetStream();
					connectedAddress = address;
					connectedPort = port;
				}
				catch (SocketException ex)
				{
					Tracer.TraceEvent(TraceEventType.Information, 0, "Connect Connection exception: {0}", ex);
					DestroyConnection();
					return false;
				}
				flag = true;
			}
		}
		if (flag)
		{
			Client?.Client.IOControl(IOControlCode.KeepAliveValues, keepAliveValues.ToArray(), null);
			// Stopping the retries here means the retry thread leaves its loop on its next check
			// after a successful connect.
			StopRetries();
			BeginClientRead();
			OnConnectionStateChanged();
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "SerialConnection Connected: {0}:{1}", address, port);
		}
		return flag;
	}

	internal void Connect(string address, int port)
	{
		StartRetries(address, port);
	}

	/// <summary>
	/// The event and the retry decision happen only if there was something to tear down, so
	/// repeated calls do not raise repeated events.
	/// </summary>
	internal void Disconnect(bool forceRetries = false)
	{
		bool flag = false;
		lock (syncRoot)
		{
			flag = Client != null || Stream != null;
			DestroyConnection();
		}
		if (flag)
		{
			OnConnectionStateChanged();
			if (forceRetries)
			{
				// The retries target the last successfully connected endpoint, not the retry
				// endpoint.
				StartRetries(connectedAddress, connectedPort);
			}
			else
			{
				StopRetries();
			}
		}
	}

	/// <summary>
	/// The local flag holds the connection state from the previous pass. ConnectionStateChanged is
	/// raised when a reconnect fails right after a pass that found the link connected. The loop
	/// waits 512 ms between failed attempts and 1024 ms while connected.
	/// </summary>
	private void RetryLoop()
	{
		try
		{
			ThreadManager.AddAndSetDebugName("Serial DanteDevice KeepAlive Thread");
			bool flag = false;
			while (!LifetimeManagement.ApplicationIsShuttingDown && retrying)
			{
				bool flag2 = IsConnected;
				if (!flag2)
				{
					if (retryAddress != null && !TryConnect(retryAddress, retryPort) && flag)
					{
						OnConnectionStateChanged();
					}
					if (retrying)
					{
						Thread.Sleep(512);
					}
				}
				else if (retrying)
				{
					Thread.Sleep(1024);
				}
				flag = flag2;
			}
		}
		catch (Exception arg)
		{
			Tracer.TraceEvent(TraceEventType.Error, 0, "Unhandled exception: {0}", arg);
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

	private void StartRetries(string address, int port)
	{
		Tracer.TraceEvent(TraceEventType.Verbose, 0, "Starting SerialConnection thread to address: {0}:{1}", address, port);
		retryAddress = address;
		retryPort = port;
		retrying = true;
		// A new thread is started only if none is alive. A running loop picks up the new endpoint
		// on its next attempt.
		if (retryThread == null || !retryThread.IsAlive)
		{
			retryThread = new Thread(RetryLoop)
			{
				IsBackground = true,
				Name = "Serial Retry Connection",
				Priority = ThreadPriority.Normal
			};
			retryThread.Start();
		}
	}

	private void StopRetries()
	{
		retrying = false;
		Tracer.TraceEvent(TraceEventType.Verbose, 0, "Stopping SerialConnection Retries: {0}:{1}", retryAddress, retryPort);
	}

	internal bool IsRetrying()
	{
		return retrying && retryThread != null;
	}

	/// <summary>
	/// The data is encoded as ASCII before it is written. The call does nothing when there is no
	/// writable stream, and a write failure drops the link and starts reconnecting.
	/// </summary>
	internal void SendData(string data)
	{
		NetworkStream stream = Stream;
		if (stream == null || !stream.CanWrite)
		{
			return;
		}
		try
		{
			Tracer.TraceEvent(TraceEventType.Verbose, 0, "SendData: Data to Send = {0}", data);
			byte[] array = Encoding.ASCII.GetBytes(data);
			stream.Write(array, 0, array.Length);
		}
		catch (IOException ex)
		{
			Tracer.TraceEvent(TraceEventType.Information, 0, "SendData Connection Exception: {0}", ex);
			Disconnect(forceRetries: true);
		}
	}

	/// <summary>
	/// The callback, buffer and builder are created lazily once and then reused for every read on
	/// every connection.
	/// </summary>
	private void BeginClientRead()
	{
		NetworkStream stream = Stream;
		if (stream == null || !stream.CanRead)
		{
			return;
		}
		if (readCallback == null)
		{
			readCallback = ClientReadCallback;
		}
		if (readBuffer == null)
		{
			readBuffer = new byte[512];
		}
		if (receivedData == null)
		{
			receivedData = new StringBuilder();
		}
		try
		{
			stream.BeginRead(readBuffer, 0, readBuffer.Length, readCallback, null);
		}
		catch (IOException ex)
		{
			Tracer.TraceEvent(TraceEventType.Information, 0, "ClientReading Connection Exception: {0}", ex);
			Disconnect(forceRetries: true);
		}
	}

	private void ClientReadCallback(IAsyncResult asyncResult)
	{
		NetworkStream stream = Stream;
		if (stream == null || !stream.CanRead)
		{
			Tracer.TraceEvent(TraceEventType.Error, 0, "ClientReadCallback: Invalid Client Stream");
			return;
		}
		try
		{
			int num = stream.EndRead(asyncResult);
			if (num == 0)
			{
				Tracer.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback: Connection closed by remote end");
				Disconnect(forceRetries: true);
				return;
			}
			if (num > 0)
			{
				string value = Encoding.ASCII.GetString(readBuffer, 0, num);
				receivedData.Append(value);
			}
			// Delivery waits until the socket has nothing pending and more than one character is
			// buffered. Example: a 600-byte reply is read as 512 bytes, then, if no more data is
			// waiting, 88 bytes, and is delivered once as 600 characters. A lone single character
			// stays buffered until more arrives.
			if (!stream.DataAvailable && receivedData.Length > 1)
			{
				string text = receivedData.ToString();
				Tracer.TraceEvent(TraceEventType.Verbose, 0, "ClientReadCallback: Received Data = {0}", text);
				dataReceivedHandler?.Invoke(text);
				receivedData.Clear();
			}
			// Re-arms the read each time. A read that returns 0 bytes at end of stream disconnects
			// and starts retries instead.
			BeginClientRead();
		}
		catch (IOException ex)
		{
			Tracer.TraceEvent(TraceEventType.Information, 0, "ClientReadCallback Connection Exception: {0}", ex);
			Disconnect(forceRetries: true);
		}
	}

	/// <summary>
	/// Only one handler is kept, and a later call replaces the earlier one.
	/// </summary>
	public void SetDataReceivedHandler(Action<string> handler)
	{
		dataReceivedHandler = handler;
	}
}
