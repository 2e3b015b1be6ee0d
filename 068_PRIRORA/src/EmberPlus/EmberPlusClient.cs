/*
 * Serves one accepted TCP connection for an EmberPlusService, with every client sharing the
 * service's root node. The constructor subscribes to the ValueUpdated event of every parameter in
 * the tree, creates a GlowReader and then starts an asynchronous receive loop. Received bytes go
 * to the reader, which raises RootReady for each decoded tree; an EmberPlusWalker handles that
 * tree and replies through SendElement. Outgoing containers are encoded into a GlowOutput, and its
 * PackageReady callback writes each framed package to the socket. A zero-byte receive or a socket
 * error hands the client to service.CloseClient, which disposes it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using EmberLib;
using EmberLib.Framing;
using EmberLib.Glow;
using EmberLib.Glow.Framing;
using PRIRORA.EmberPlus;
using PRIRORA.Severity;

namespace EmberPlus
{
	internal class EmberPlusClient : IDisposable
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EmberPlusClient");

		private readonly object syncRoot = new object();

		private readonly object sendLock = new object();

		private readonly EmberPlusService service;

		private readonly Socket socket;

		/// <summary>
		/// One receive is outstanding at a time, because the next BeginReceive is only posted after
		/// the reader has consumed this buffer, so the buffer is never overwritten mid-parse.
		/// </summary>
		private readonly byte[] receiveBuffer = new byte[1024];

		private static readonly int MaxPackageLength = 1024;

		private readonly GlowReader reader;

		public Socket Socket => socket;

		internal EmberPlusNode RootNode => service.RootNode;

		public EmberPlusClient(EmberPlusService service, Socket socket)
		{
			this.service = service;
			this.socket = socket;
			SubscribeParameters(RootNode);
			reader = new GlowReader(Reader_RootReady, Reader_KeepAliveRequestReceived);
			reader.Error += Reader_Error;
			reader.FramingError += Reader_FramingError;
			// The receive loop is started last, because its callback feeds bytes to the reader and
			// its handlers, which must already exist.
			Socket?.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ReceiveCallback, this);
		}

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
				traceSource.TraceEvent(TraceEventType.Information, 0, "Received {0} bytes from {1}", count, currentSocket.RemoteEndPoint);
			}
			// ReadBytes can raise RootReady on this thread, so walking and replies happen before
			// the next receive is posted.
			currentReader?.ReadBytes(buffer, 0, count);
		}

		private void SendContainer(GlowContainer container)
		{
			// The lock keeps containers from a walker reply and from a concurrent ValueUpdated
			// push from being encoded into the socket interleaved.
			lock (sendLock)
			{
				GlowOutput output = CreateOutput();
				container.Encode(output);
				// Finish flushes the last, partly filled package; without it the tail of the
				// container would not be sent.
				output.Finish();
			}
		}

		/// <summary>
		/// A parameter is sent alone, but a node is sent as its visible direct children rather than
		/// itself: a node with visible A and hidden B yields a root holding only A. A hidden
		/// element still produces a send, of an empty root.
		/// </summary>
		public void SendElement(EmberPlusElement element)
		{
			GlowRootElementCollection root = GlowRootElementCollection.CreateRoot();
			if (!element.Hidden)
			{
				if (element is EmberPlusParameter parameter)
				{
					root.Insert(parameter.ListEmulator());
				}
				else if (element is EmberPlusNode node)
				{
					foreach (EmberPlusElement child in from child in node.ChildElements where !child.Hidden
					select child)
					{
						root.Insert(child.ListEmulator());
					}
				}
			}
			SendContainer(root);
		}

		/// <summary>
		/// Depth-first over the whole tree; since every client subscribes, one value update is
		/// pushed to every connected client.
		/// </summary>
		private void SubscribeParameters(EmberPlusElement element)
		{
			if (element is EmberPlusNode node)
			{
				foreach (EmberPlusElement child in node.ChildElements)
				{
					SubscribeParameters(child);
				}
			}
			if (element is EmberPlusParameter parameter)
			{
				parameter.ValueUpdated += Parameter_ValueUpdated;
			}
		}

		private void UnsubscribeParameters(EmberPlusElement element)
		{
			if (element is EmberPlusNode node)
			{
				foreach (EmberPlusElement child in node.ChildElements)
				{
					UnsubscribeParameters(child);
				}
			}
			if (element is EmberPlusParameter parameter)
			{
				parameter.ValueUpdated -= Parameter_ValueUpdated;
			}
		}

		private void Parameter_ValueUpdated(object sender, EventArgs e)
		{
			if (sender is EmberPlusParameter parameter)
			{
				SendElement(parameter);
			}
		}

		/// <summary>
		/// A count of 0 means the peer closed the connection. ObjectDisposedException arises when
		/// Dispose closed the socket during a pending receive; the loop then simply ends.
		/// </summary>
		private void ReceiveCallback(IAsyncResult result)
		{
			Socket currentSocket;
			lock (syncRoot)
			{
				currentSocket = Socket;
			}
			if (currentSocket == null)
			{
				return;
			}
			try
			{
				int count = currentSocket.EndReceive(result);
				if (count > 0)
				{
					ProcessReceivedBytes(receiveBuffer, count);
					currentSocket.BeginReceive(receiveBuffer, 0, receiveBuffer.Length, SocketFlags.None, ReceiveCallback, this);
				}
				else
				{
					service.CloseClient(this);
				}
			}
			catch (SocketException)
			{
				service.CloseClient(this);
			}
			catch (ObjectDisposedException)
			{
			}
		}

		/// <summary>
		/// Each decoded tree gets a fresh walker bound to this client, so replies go back on this
		/// connection.
		/// </summary>
		private void Reader_RootReady(object sender, AsyncDomReader.RootReadyArgs e)
		{
			if (e.Root is GlowContainer container)
			{
				new EmberPlusWalker(this).Walk(container);
			}
			else
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "GlowReader Unexpected Ember Root: {0} ({1})", e.Root, e.Root.GetType());
			}
		}

		private void Reader_Error(object sender, GlowReader.ErrorArgs e)
		{
			traceSource.TraceEvent(TraceEventType.Error, 0, "GlowReader Error {0}: {1}", e.ErrorCode, e.Message);
		}

		private void Reader_FramingError(object sender, FramingReader.FramingErrorArgs e)
		{
			traceSource.TraceEvent(TraceEventType.Error, 0, "GlowReader Framing Error: {0}", e.Message);
		}

		private void Reader_KeepAliveRequestReceived(object sender, FramingReader.KeepAliveRequestReceivedArgs e)
		{
			Socket currentSocket;
			lock (syncRoot)
			{
				currentSocket = Socket;
			}
			traceSource.TraceEvent(TraceEventType.Information, 0, "GlowReader Requested KeepAlive: {0}", currentSocket.RemoteEndPoint);
			// The keep-alive response is written straight to the socket, outside sendLock.
			currentSocket?.Send(e.Response, e.ResponseLength, SocketFlags.None);
		}

		private GlowOutput CreateOutput()
		{
			return new GlowOutput(berOutputIsApplication: true, MaxPackageLength, 0, Output_PackageReady);
		}

		/// <summary>
		/// Unsubscribing first stops parameter updates from starting new sends on this client.
		/// Exceptions from Close are swallowed so the reader is still disposed.
		/// </summary>
		public void Dispose()
		{
			UnsubscribeParameters(RootNode);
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
			catch (Exception)
			{
			}
			currentReader?.Dispose();
		}

		private void Output_PackageReady(object sender, FramingBerOutput.PackageReadyArgs e)
		{
			Socket currentSocket;
			EmberPlusService currentService;
			lock (syncRoot)
			{
				currentSocket = Socket;
				currentService = service;
			}
			if (currentSocket == null)
			{
				return;
			}
			try
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "Sending {0} bytes to {1}", e.FramedPackageLength, currentSocket.RemoteEndPoint);
				currentSocket.Send(e.FramedPackage, e.FramedPackageLength, SocketFlags.None);
			}
			catch (SocketException)
			{
				// A failed send closes this client via the service, which removes and disposes it.
				currentService?.CloseClient(this);
			}
		}
	}
}
