using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.SystemHealthMonitor;
using static PRIRORA.SystemHealthMonitor.DataCache;
using PRIRORA.UtilsLib;

namespace PRIRORA.SnmpService
{
	public class SnmpServiceClientManager
	{
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SnmpServiceClientManager",
			SourceLevels.Information);

		private readonly ConnectedDuplexManagedClient<ISnmpService, ISnmpServiceCallback> m_SnmpClient;

		// The callback handler should outlive all callback proxies on the client.
		private readonly SnmpClientCallbackHandler m_SnmpClientCallback;
		private const int PollIntervalMs = 5000;

		private readonly Timer m_SnmpUpdateTimer;

		private readonly Dictionary<SysHealthInfoType, GetDataDelegate>
			DataSources = new Dictionary<SysHealthInfoType, GetDataDelegate>();

		private readonly object m_guard = new object();

		public SnmpServiceClientManager(NetworkComponentType serviceNetworkComponentType)
		{
			s_trace.TraceEvent(TraceEventType.Information,
				string.Format("Creating SnmpClientManager to connect to service in {0}", serviceNetworkComponentType));

			NetworkConnectionManager.Instance.SetServiceToIgnoreEndpointMasterOrMachine(serviceNetworkComponentType,
				typeof(ISnmpService).ToString());

			m_SnmpClientCallback = new SnmpClientCallbackHandler();
			m_SnmpClient = new ConnectedDuplexManagedClient<ISnmpService, ISnmpServiceCallback>(m_SnmpClientCallback,
				serviceNetworkComponentType, typeof(ISnmpService).ToString(), false,
				new Binding[]{new NetTcpBinding{Security = {Mode = SecurityMode.None}}});

			m_SnmpClient.BehaviorReplacer = new ProtoBufBehaviourReplacer();
			m_SnmpClient.ConnectionStateHasChanged += ConnectionStatusHasChanged;
			// Due time 0 with an infinite period fires one poll at once, then stays idle until a
			// connection change sets a period.
			m_SnmpUpdateTimer = new Timer(PollDataSources, null, 0, Timeout.Infinite);

			m_SnmpClient.StartConnecting();
		}

		private Dictionary<SysHealthInfoType, GetDataDelegate> GetDataSources()
		{
			lock (m_guard)
			{
				// Returns a snapshot taken under the lock, so polling can enumerate and call
				// delegates without holding m_guard while registrations continue.
				return new Dictionary<SysHealthInfoType, GetDataDelegate>(DataSources);
			}
		}

		private void ConnectionStatusHasChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			s_trace.TraceEvent(TraceEventType.Information,
				string.Format("Snmp Client connection has changed. Connected: {0}, Faulted: {1}", e.Connected,
					e.Faulted));

			// StopPolling also uses due time 0, so one final poll runs immediately; with no
			// connection each source only logs a warning.
			if (e.Connected)
				StartPolling();
			else
				StopPolling();
		}

		public void RegisterRemoteDataSource(SysHealthInfoType infoType, GetDataDelegate getDataDelegate)
		{
			s_trace.TraceEvent(TraceEventType.Information,
				string.Format("Registering GetDataDelegate for {0}", infoType));

			lock (m_guard)
			{
				// A duplicate infoType trips the assert; if execution continues, Dictionary.Add
				// throws ArgumentException for the existing key.
				PriroraAssert.Assert(!DataSources.ContainsKey(infoType),
					string.Format("Already registered a DataSource for {0}", infoType));
				DataSources.Add(infoType, getDataDelegate);
			}
		}

		private void StartPolling()
		{
			s_trace.TraceEvent(TraceEventType.Information, "Starting polling datasources");
			m_SnmpUpdateTimer.Change(0, PollIntervalMs);
		}

		private void StopPolling()
		{
			s_trace.TraceEvent(TraceEventType.Information, "Stopping polling datasources");
			m_SnmpUpdateTimer.Change(0, Timeout.Infinite);
		}

		private void PollDataSources(object unused)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("SnmpServiceClientManager.PollDataSources");

				// A delegate that throws ends this round; the remaining sources wait for the next
				// tick.
				foreach (KeyValuePair<SysHealthInfoType, GetDataDelegate> kvp in GetDataSources())
				{
					SysHealthDataType data = kvp.Value();
					s_trace.TraceEvent(TraceEventType.Verbose, $"Polled {kvp.Key} and got {data}");
					SendDataToService(kvp.Key, data);
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"PollDataSources failed with {e}");
				// Rethrowing from a timer callback leaves the exception unhandled and ends the
				// process; otherwise the failure is only logged.
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void SendDataToService(SysHealthInfoType infoType, SysHealthDataType data)
		{
			// Timer rounds can overlap when one runs past 5000 ms; this lock keeps the connected
			// check and the send together.
			lock (m_SnmpClient)
			{
				if (m_SnmpClient.Connected())
				{
					lock (m_SnmpClient.ClientLock)
					{
						s_trace.TraceEvent(TraceEventType.Verbose, 0,
							$"SendDataToService: Sending data for {infoType} via WCF connection.");
						m_SnmpClient.Client.SendData(infoType, data);
					}
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0,
						$"SendDataToService: client isn't conected yet.");
				}
			}
		}
	}
}
