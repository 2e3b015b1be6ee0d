using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PRIRORA.MeterDataManager;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace MeterDataManager
{
	/// <summary>
	/// Receives UDP meter data for one source from one sender address and passes each datagram to
	/// the forwarder. A dedicated background thread does the receiving, and a one-shot timer
	/// reports when data stops or resumes.
	/// </summary>
	internal class UdpMeterDataReceiver
	{
		private static readonly SeverityTraceSource Log = new SeverityTraceSource("MeterDataDspListener", SourceLevels.Information);

		/// <summary>
		/// Each source has a fixed local port, bound on all interfaces. A source missing from this
		/// table can never receive.
		/// </summary>
		private static readonly Dictionary<ForwardedMeterSource,IPEndPoint> ListenEndPoints = new Dictionary<ForwardedMeterSource,IPEndPoint>
		{
			{ForwardedMeterSource.DspPrimary, new IPEndPoint(IPAddress.Any, 15850)},
			{ForwardedMeterSource.DspSecondary, new IPEndPoint(IPAddress.Any, 15851)},
			{ForwardedMeterSource.DawControl,new IPEndPoint(IPAddress.Any, 15863)},
			{ForwardedMeterSource.MeterDataManager, new IPEndPoint(IPAddress.Any, 15867)},
		};

		private readonly ForwardedMeterSource meterSource;
		private readonly MeterDataForwarder forwarder;
		private readonly AutoResetEvent senderChangedEvent = new AutoResetEvent(false);
		private readonly ManualResetEvent shouldReceiveEvent = new ManualResetEvent(false);
		private UdpClient udpClient;
		/// <summary>
		/// 64 KiB.
		/// </summary>
		private const int ReceiveBufferBytes = 65536;

		public string SenderAddress => senderAddress?.ToString();

		private void MeterDataCheckCallback(object
				state)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("MeterDataCheckCallback");
				if (ShouldReceiveMeterData && senderAddress != null)
				{
					// Ticks are in milliseconds, so the threshold is 5000 ms. For example, data
					// last seen 6000 ms ago counts as stalled. A value of 0 means nothing has
					// arrived yet, which also counts as stalled.
					if (EnvironmentEx.TickCount64 - lastReceivedTicks > CheckIntervalSeconds * 1000)
					{
						// These two flags make sure each stalled or arriving transition is logged
						// only once, not on every 5 s check.
						if (!noDataReported)
						{
							Log.TraceEvent(TraceEventType.Error, 0,
								$"MeterDataCheckCallback: No meter data arriving for source {meterSource} " +
								$"{(lastReceivedTicks == 0 ? "(Never got data)" : $"(last data arrived {EnvironmentEx.TickCount64 - lastReceivedTicks}ms ago)")}");
							noDataReported = true;
							dataArrivingReported = false;
						}
					}
					else
					{
						if (!dataArrivingReported)
						{
							Log.TraceEvent(TraceEventType.Information, 0,
								$"MeterDataCheckCallback: Meter data now arriving for source {meterSource} " +
								$"(last data arrived {EnvironmentEx.TickCount64 - lastReceivedTicks}ms ago).");

							dataArrivingReported = true;
							noDataReported = false;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.TraceEvent(TraceEventType.Error, 0, $"MeterDataCheckCallback: Failed with exception {ex}");
				if (ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
			}
			finally
			{
				// The timer is one-shot, so it is rearmed here. This keeps the check running every
				// 5 s even after an exception. Rearming happens before any rethrow.
				checkTimer?.Change(TimeSpan.FromSeconds(CheckIntervalSeconds), Timeout.InfiniteTimeSpan);
				ThreadManager.ClearDebugName();
			}
		}

		internal bool ShouldReceiveMeterData
		{
			// WaitOne(0) polls without blocking.
			private get => shouldReceiveEvent.WaitOne(0);
			set
			{
				if (value)
				{
					Log.TraceEvent(TraceEventType.Information, 0, $"ShouldReceiveMeterData: Set to TRUE for meter source {meterSource}");
					shouldReceiveEvent.Set();
				}
				else
				{
					Log.TraceEvent(TraceEventType.Information, 0, $"ShouldReceiveMeterData: Set to FALSE for meter source {meterSource}");
					shouldReceiveEvent.Reset();
				}
			}
		}

		public void SetSenderAddress(
			IPAddress address)
		{
			// A null address never short-circuits. Setting null again still rearms the timer and
			// forces a reconnect.
			if (address != null && address.Equals(senderAddress))
			{
				return;
			}

			senderAddress = address;
			// After a sender change, the first check waits 30 s so the new connection has time to
			// come up.
			checkTimer.Change(TimeSpan.FromSeconds(InitialCheckDelaySeconds), Timeout.InfiniteTimeSpan);

			Log.TraceEvent(TraceEventType.Information, 0,
				"{0} Meter data source set to \"{1}\".", meterSource, address);

			// The receive thread uses this flag to close the current client and reset its attempt
			// count. The event cuts short its 4 s retry wait.
			forceReconnect = true;
			senderChangedEvent.Set();
		}

		private void TryStartReceive(int attempt)
		{
			// A null or IPAddress.None sender means no socket is opened.
			if (senderAddress != null && !senderAddress.Equals(IPAddress.None))
			{
				// Logging of this attempt happens only when ExpBackoffThrottler.ShouldThrottle
				// returns false for it. This thins out the repeated retry messages.
				bool shouldThrottle = !ExpBackoffThrottler.ShouldThrottle(attempt);
				if (shouldThrottle)
				{
					Log.TraceEvent(TraceEventType.Information, 0,
						"Attempt {0} to enable {1} receive of meter data from {2}.",
						attempt, meterSource, senderAddress);
				}

				try
				{
					if (ListenEndPoints.TryGetValue(meterSource, out IPEndPoint ipEndPoint))
					{
						UdpClient client = new UdpClient(ipEndPoint);

						try
						{
							// Connecting ties the socket to senderAddress. On any failure the
							// bound client is closed, so the listen port is free for the next
							// attempt.
							client.Connect(senderAddress, 0);
							client.Client.ReceiveTimeout = 1000;
							client.Client.ReceiveBufferSize = ReceiveBufferBytes;
						}
						catch
						{
							client.Close();
							throw;
						}

						udpClient = client;

						Log.TraceEvent(TraceEventType.Information, 0,
							"{0} ({1}) configured to receive meter data from {2} (on attempt {3}).",
							meterSource, ipEndPoint, senderAddress, attempt);
					}
					else
					{
						Log.TraceEvent(TraceEventType.Error, 0,
							"Failed to find IPEndPoint for {0}.",
							meterSource);
					}
				}
				catch (SocketException ex)
				{
					if (shouldThrottle)
					{
						Log.TraceEvent(TraceEventType.Error, 0, "Failed to create and connect UDP client: {0}", ex.Message);
					}
				}
			}
		}

		private void StopReceive()
		{
			try
			{
				if (udpClient != null)
				{
					Log.TraceEvent(TraceEventType.Information, 0,
						"Stopping receive of {0} meter data.", meterSource);

					udpClient.Close();
				}
			}
			catch (Exception ex)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Failed to Close UdpClient {0}.", ex);
			}

			// The field is cleared even if Close threw, so the receive thread rebuilds the client.
			udpClient = null;
		}

		private void ReceiveThread()
		{
			ThreadManager.Add();

			int attemptNumber = 0;
			// This loop ends only at shutdown. The thread is a background thread, so it does not
			// keep the process alive.
			while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				try
				{
					if (forceReconnect)
					{
						forceReconnect = false;
						StopReceive();
						attemptNumber = 0;
					}

					if (udpClient != null)
					{
						// While receiving is disabled, this blocks with the socket left open.
						shouldReceiveEvent.WaitOne();

						IPEndPoint remoteEndPoint = null;
						byte[] data = udpClient.Receive(ref remoteEndPoint);
						if (lastReceivedTicks == 0)
						{
							Log.TraceEvent(TraceEventType.Information, 0,
								$"ReceiveThread: Received first meter data from source {meterSource} IP address {senderAddress}.");
						}

						lastReceivedTicks = EnvironmentEx.TickCount64;
						forwarder.ProcessIncomingMeterData(meterSource, data);
					}
					else
					{
						// This waits before each attempt, so no socket is bound while receiving is
						// disabled.
						shouldReceiveEvent.WaitOne();

						attemptNumber++;
						TryStartReceive(attemptNumber);
						
						if (udpClient == null)
						{
							// Attempt couldn't configure UDP client receipt of meter data, possibly because the network interface hasn't been configured yet.
							// Wait before trying again.
							senderChangedEvent.WaitOne(4000);
						}
						else
						{
							Log.TraceEvent(TraceEventType.Information, 0, "Listening for {0} meter data from {1}.",
								meterSource, senderAddress.ToString());
						}
					}
				}
				catch (Exception ex)
				{
					SocketException socketException = ex as SocketException;
					// A receive timeout (Winsock 10060) happens every second with no data because
					// of the 1000 ms ReceiveTimeout. It is expected and keeps the client. Any
					// other error is logged and forces a rebuild.
					if (socketException == null || socketException.ErrorCode != 10060)
					{
						Log.TraceEvent(TraceEventType.Error, 0, "Exception when receiving/transmitting: {0}", ex);
						forceReconnect = true;
					}
				}
			}
		}

		public void PrintStatus(
			string indent)
		{
			Console.WriteLine(string.Format("{0}Forwarded Meter Source: {1}", indent, meterSource));
			Console.WriteLine(string.Format("{0}Should Receive Meter Data: {1}", indent, ShouldReceiveMeterData));
			Console.WriteLine(indent + "Last received data: " +
			                  (lastReceivedTicks == 0 ? "Never" : $"{EnvironmentEx.TickCount64 - lastReceivedTicks}ms ago"));
			Console.WriteLine(indent + "Remote Sender IP Address: [" + senderAddress?.ToString() + "]");
			if (udpClient == null)
			{
				Console.WriteLine(indent + "UDP Client Receiver: NULL");
			}
			else
			{
				Console.WriteLine(string.Format("{0}UDP Client Receiver Connected: {1}", indent, udpClient.Client.Connected));
			}

			Console.WriteLine(string.Format("{0}Force Receiver Reconnect: {1}", indent, forceReconnect));
		}

		private IPAddress senderAddress;
		private bool forceReconnect;
		private ulong lastReceivedTicks;
		private const int CheckIntervalSeconds = 5;
		private const int InitialCheckDelaySeconds = 30;
		private Timer checkTimer;
		private bool noDataReported;
		private bool dataArrivingReported;

		/// <summary>
		/// The receive thread starts at once. The timer is created disarmed and is first armed by
		/// SetSenderAddress.
		/// </summary>
		public UdpMeterDataReceiver(ForwardedMeterSource source, MeterDataForwarder forwarder)
		{
			meterSource = source;
			this.forwarder = forwarder;
			checkTimer = new Timer(MeterDataCheckCallback, this, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

			Thread receiveThread = new Thread(ReceiveThread)
			{
				IsBackground = true,
				Name = "Meter Data " + source + " DSP Listener Receive Thread",
			};
			ThreadManager.Add(receiveThread);
			receiveThread.Start();
		}

	}
}
