/*
 * Serves one connected socket for an Ember+ provider. Bytes arrive asynchronously in a 1024-byte
 * buffer and go to a GlowReader, which passes decoded root containers to EmberPlusRequestWalker.
 * At construction the client subscribes to ValueUpdated on every parameter under the provider's
 * root node. Each change is then encoded by SendElement and SendContainer, and OnPackageReady
 * writes the framed packages to the socket. A zero-byte receive or a SocketException asks the
 * provider to close the client, and Dispose unsubscribes the same tree, closes the socket and
 * disposes the reader.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using EmberLib.AsyncDomReader;
using EmberLib.Framing;
using EmberLib.Glow;
using EmberLib.Glow.Framing;
using PRIRORA.EmberPlus;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace EmberPlus
{
    internal class EmberPlusProviderClient : IDisposable
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EmberPlusClient");
        private static readonly int bufferSize = 1024;
        private static readonly int errorCode1 = 1;
        private static readonly int errorCode2 = 2;
        private static readonly int errorCode3 = 3;
        /// <summary>
        /// Only error codes listed here are rate-limited by OnReaderError; any other code is logged
        /// every time.
        /// </summary>
        private static readonly Dictionary<int, System.TimeSpan> errorThrottleIntervals = new Dictionary<int, System.TimeSpan>()
		{
			{ errorCode1, System.TimeSpan.FromSeconds(10) }
		};

        private readonly object syncRoot = new object();
        private readonly object sendLock = new object();
        private readonly Socket socket;
        private readonly EmberPlusProvider server;
        private readonly GlowReader reader;
        private readonly byte[] receiveBuffer = new byte[bufferSize];
        /// <summary>
        /// Holds the time each rate-limited error code was last reported; only OnReaderError reads
        /// or writes it.
        /// </summary>
        private readonly Dictionary<int, System.DateTime> lastErrorTimes = new Dictionary<int, System.DateTime>();

        public EmberPlusProviderClient(EmberPlusProvider server, Socket socket)
        {
            this.server = server;
            this.socket = socket;

            // Runs before the reader exists, so a value update raised during construction reaches
            // SendElement with no reader set up yet.
            Subscribe(UpdateReference);

            reader = new GlowReader(
                OnRootReady,
                OnKeepAliveRequest);
            reader.Error += OnReaderError;
            reader.FramingError += OnFramingError;
            // Starts the receive loop; OnReceive starts the next receive after each completion.
            Socket?.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, this);
        }

        public Socket Socket => socket;

		/// <summary>
		/// Read from the provider on every access, so Subscribe and Unsubscribe walk whatever
		/// RootNode returns at that moment.
		/// </summary>
		internal PRIRORA.EmberPlus.EmberPlusNode UpdateReference => server.RootNode;

		private void ProcessReceivedBytes(byte[] buffer, int count)
		{
			GlowReader currentReader;
			Socket currentSocket;

			lock (syncRoot)
			{
				currentReader = reader;
				currentSocket = Socket;
			}

			if (currentSocket != null)
			{
				traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Received {0} bytes from {1}", count, currentSocket.RemoteEndPoint);
			}

			// The reader reports its results through the callbacks given to its constructor.
			currentReader?.ReadBytes(buffer, 0, count);
		}

		private void SendContainer(GlowContainer container)
		{
			// Serialises encoding, so containers from concurrent value updates are not encoded at
			// the same time.
			lock (sendLock)
			{
				GlowOutput output = CreateOutput();
				container.Encode(output);
				output.Finish();
			}
		}

		public void SendElement(EmberPlusElement element)
		{
			// A hidden element still sends an empty root container. A parameter sends itself,
			// while a node sends only its visible children and not the node itself.
			GlowRootElementCollection root = GlowRootElementCollection.CreateRoot();
			if (!element.Hidden)
			{
				EmberPlusParameter parameter = element as EmberPlusParameter;
				if (parameter != null)
				{
					root.Insert(parameter.CreateGlowElement());
				}
				else
				{
					EmberPlusNode node = element as EmberPlusNode;
					if (node != null)
					{
						foreach (EmberPlusElement child in node.ChildElements.Where(a => !a.Hidden))
						{
							root.Insert(child.CreateGlowElement());
						}
					}
				}
			}

			SendContainer(root);
		}

		/// <summary>
		/// Recurses depth-first through nodes and attaches the handler to parameters only;
		/// Unsubscribe must walk the same tree to detach it.
		/// </summary>
		private void Subscribe(EmberPlusElement element)
		{
			EmberPlusNode node = element as EmberPlusNode;
			if (node != null)
			{
				foreach (EmberPlusElement child in node.ChildElements)
				{
					Subscribe(child);
				}
			}

			EmberPlusParameter parameter = element as EmberPlusParameter;
			if (parameter != null)
			{
				parameter.ValueUpdated += ListenerOnUpdated;
			}
		}

		private void Unsubscribe(EmberPlusElement element)
		{
			EmberPlusNode node = element as EmberPlusNode;
			if (node != null)
			{
				foreach (EmberPlusElement child in node.ChildElements)
				{
					Unsubscribe(child);
				}
			}

			EmberPlusParameter parameter = element as EmberPlusParameter;
			if (parameter != null)
			{
				parameter.ValueUpdated -= ListenerOnUpdated;
			}
		}

		/// <summary>
		/// Ignores senders that are not parameters; otherwise it resends the changed parameter.
		/// </summary>
		private void ListenerOnUpdated(object sender, System.EventArgs e)
		{
			EmberPlusParameter parameter = sender as EmberPlusParameter;
			if (parameter != null)
			{
				SendElement(parameter);
			}
		}

		private void OnReceive(System.IAsyncResult result)
		{
			Socket currentSocket;

			lock (syncRoot)
			{
				currentSocket = Socket;
			}

			if (currentSocket != null)
			{
				try
				{
					int count = currentSocket.EndReceive(result);
					// A count of zero means the peer closed the connection.
					if (count > 0)
					{
						ProcessReceivedBytes(receiveBuffer, count);

						// The next receive is started only after processing ends, because every
						// receive reuses the same receiveBuffer.
						currentSocket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, OnReceive, this);
					}
					else
					{
						server.CloseClient(this);
					}
				}
				catch (SocketException)
				{
					server.CloseClient(this);
				}
				catch (System.ObjectDisposedException)
				{ /* Probably an intentional exception caused by this client being disposed - swallow it. */ }
			}
		}

		private void OnRootReady(object sender, RootReadyArgs e)
		{
			GlowContainer container = e.Root as GlowContainer;
			if (container != null)
			{
				new EmberPlusRequestWalker(this).Walk(container);
			}
			else
			{
				traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GlowReader Unexpected Ember Root: {0} ({1})", e.Root, e.Root.GetType());
			}
		}

		/// <summary>
		/// A throttled code is logged only if ten seconds have passed since its last occurrence,
		/// and every occurrence resets that time. Example: code 1 at 0 s is logged, at 4 s
		/// suppressed, and at 12 s also suppressed, since 12 − 4 = 8 is less than 10.
		/// </summary>
		private void OnReaderError(object sender, GlowReader.ErrorArgs e)
		{
			if (errorThrottleIntervals.ContainsKey(e.ErrorCode))
			{
				bool suppress = lastErrorTimes.ContainsKey(e.ErrorCode) && (System.DateTime.Now - lastErrorTimes[e.ErrorCode] < errorThrottleIntervals[e.ErrorCode]);
				lastErrorTimes[e.ErrorCode] = System.DateTime.Now;
				if (suppress) return;
			}

			traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GlowReader Error {0}: {1}", e.ErrorCode, e.Message);
		}

		private void OnFramingError(object sender, FramingReader.FramingErrorArgs e)
		{
			traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GlowReader Framing Error: {0}", e.Message);
		}

		private void OnKeepAliveRequest(object sender, FramingReader.KeepAliveRequestReceivedArgs e)
		{
			Socket currentSocket;

			lock (syncRoot)
			{
				currentSocket = Socket;
			}

			traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GlowReader Requested KeepAlive: {0}", currentSocket.RemoteEndPoint);

			// Sends the response bytes prepared by the reader straight to the socket.
			currentSocket?.Send(e.Response, e.ResponseLength, SocketFlags.None);
		}

		private GlowOutput CreateOutput()
		{
			// Each package this output produces is delivered to OnPackageReady.
			return new GlowOutput(true, bufferSize, 0, OnPackageReady);
		}

		public void Dispose()
		{
			// Unsubscribes first, so value updates stop producing sends before the socket closes.
			Unsubscribe(UpdateReference);

			Socket currentSocket;
			GlowReader currentReader;

			lock (syncRoot)
			{
				currentSocket = Socket;
				currentReader = reader;
			}

			try
			{
				currentSocket?.Close();
			}
			catch (System.Exception)
			{
				/* Swallow this, as we're cleaning up anyway, and often get _stupid_ important exceptions which we can't do anything about. */
			}

			currentReader?.Dispose();
		}

		private void OnPackageReady(object sender, EmberLib.Framing.FramingBerOutput.PackageReadyArgs e)
		{
			Socket currentSocket;
			EmberPlusProvider currentServer;

			lock (syncRoot)
			{
				currentSocket = Socket;
				currentServer = server;
			}

			if (currentSocket != null)
			{
				try
				{
					traceSource.TraceEvent(TraceEventType.Information, 0,
						"Sending {0} bytes to {1}",
						e.FramedPackageLength,
						currentSocket.RemoteEndPoint);

					// A failed send asks the provider to close this client instead of throwing to
					// the caller.
					currentSocket.Send(e.FramedPackage, e.FramedPackageLength, SocketFlags.None);
				}
				catch (SocketException)
				{
					currentServer?.CloseClient(this);
				}
			}
		}
	}
}
