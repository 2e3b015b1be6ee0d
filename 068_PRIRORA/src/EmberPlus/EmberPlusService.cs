/*
 * Listens on a TCP port on all interfaces and keeps one EmberPlusClient per accepted socket, all
 * sharing one root node. Start creates the listener and arms an asynchronous accept; each accept
 * opens a client and re-arms. Stop closes all clients, then stops and clears the listener, and
 * IsRunning is simply whether a listener exists. The port can be changed only while stopped, and
 * RunningChanged and PortNumberChanged report these transitions. syncRoot guards the client list,
 * which clients also leave through CloseClient.
 */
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

namespace EmberPlus
{
	internal class EmberPlusService : IDisposable
	{
		private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EmberPlusService");

		private readonly object syncRoot = new object();

		private readonly EmberPlusNode rootNode;

		private int portNumber;

		private TcpListener listener;

		private readonly List<EmberPlusClient> clients = new List<EmberPlusClient>();

		public EmberPlusService(int portNumber, EmberPlusNode rootNode)
		{
			PortNumber = portNumber;
			this.rootNode = rootNode;
		}

		internal int PortNumber
		{
			get
			{
				return portNumber;
			}
			private set
			{
				portNumber = value;
			}
		}

		internal EmberPlusNode RootNode => rootNode;

		/// <summary>
		/// Start resets listener to null on failure and Stop clears it in a finally, so this stays
		/// accurate after errors.
		/// </summary>
		internal bool IsRunning => listener != null;

		public bool Start()
		{
			PriroraAssert.Assert(!IsRunning);
			traceSource.TraceEvent(TraceEventType.Information, 0, "Starting Service: {0}", PortNumber);
			try
			{
				listener = new TcpListener(IPAddress.Any, PortNumber);
				listener.Start();
				// The listener is passed as state so the callback can tell whether it still
				// belongs to the current listener after Stop or a restart.
				listener.BeginAcceptSocket(AcceptCallback, listener);
				// RunningChanged is raised only when the listener actually started.
				OnRunningChanged();
				return true;
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Start Service Failed: {0}", ex);
				listener = null;
			}
			return false;
		}

		public void Stop()
		{
			PriroraAssert.Assert(IsRunning);
			traceSource.TraceEvent(TraceEventType.Information, 0, "Stopping Service: {0}", PortNumber);
			// Clients are closed before the listener stops.
			CloseAllClients();
			try
			{
				listener.Stop();
			}
			catch (Exception ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "Stop Service Failed: {0}", ex);
			}
			finally
			{
				listener = null;
			}
			OnRunningChanged();
		}

		internal void ChangePort(int newPortNumber)
		{
			PriroraAssert.Assert(!IsRunning);
			traceSource.TraceEvent(TraceEventType.Information, 0, "Changing Service Port: Old = {0}, New = {1}", PortNumber, newPortNumber);
			PortNumber = newPortNumber;
			OnPortNumberChanged();
		}

		internal IEnumerable<EmberPlusClient> Clients
		{
			get
			{
				List<EmberPlusClient> snapshot;
				lock (syncRoot)
				{
					// A copy is returned so callers can enumerate while clients connect and
					// disconnect.
					snapshot = clients.ToList();
				}
				return snapshot;
			}
		}

		internal EmberPlusClient OpenClient(Socket socket)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "Opening Client: {0}", socket.RemoteEndPoint);
			EmberPlusClient client = new EmberPlusClient(this, socket);
			lock (syncRoot)
			{
				clients.Add(client);
			}
			return client;
		}

		internal void CloseClient(EmberPlusClient client)
		{
			traceSource.TraceEvent(TraceEventType.Information, 0, "Closing Client: {0}", client.Socket.RemoteEndPoint);
			lock (syncRoot)
			{
				// Remove does nothing for a client no longer in the list.
				clients.Remove(client);
			}
			client.Dispose();
		}

		private void CloseAllClients()
		{
			lock (syncRoot)
			{
				// The copy is needed because CloseClient removes items during the loop;
				// CloseClient re-enters syncRoot on the same thread, which Monitor allows.
				foreach (EmberPlusClient item in clients.ToList())
				{
					CloseClient(item);
				}
			}
		}

		/// <summary>
		/// ObjectDisposedException means the listener was stopped, and the accept loop ends without
		/// re-arming.
		/// </summary>
		private void AcceptCallback(IAsyncResult result)
		{
			TcpListener acceptingListener = (TcpListener)result.AsyncState;
			Socket socket = null;
			try
			{
				socket = acceptingListener.EndAcceptSocket(result);
				OpenClient(socket);
				// Cleared once the client owns the socket, so the catch below only closes a socket
				// no client took.
				socket = null;
				// Accepting is re-armed after each accept, and after a SocketException while this
				// listener is still the running one.
				acceptingListener.BeginAcceptSocket(AcceptCallback, acceptingListener);
			}
			catch (SocketException ex)
			{
				traceSource.TraceEvent(TraceEventType.Error, 0, "TcpCallback_Accept Error: {0}", ex);
				socket?.Close();
				// Re-arming only for the current listener keeps a stopped or replaced listener
				// from accepting again.
				if (acceptingListener == listener)
				{
					try
					{
						acceptingListener.BeginAcceptSocket(AcceptCallback, acceptingListener);
					}
					catch (SocketException rearmEx)
					{
						traceSource.TraceEvent(TraceEventType.Error, 0, "TcpCallback_Accept Error: {0}", rearmEx);
					}
					catch (ObjectDisposedException)
					{
					}
					catch (InvalidOperationException)
					{
					}
				}
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Dispose()
		{
			if (IsRunning)
			{
				Stop();
			}
		}

		internal event EventHandler<BoolValueEventArgs> RunningChanged;

		private void OnRunningChanged()
		{
			this.RunningChanged?.Invoke(this, BoolValueEventArgs.GetBoolValueEventArgs(IsRunning));
		}

		internal event EventHandler<RealValueEventArgs> PortNumberChanged;

		private void OnPortNumberChanged()
		{
			this.PortNumberChanged?.Invoke(this, new RealValueEventArgs(PortNumber));
		}
	}
}
