using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.TalbeVik;
using Severity = PRIRORA.Severity;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// The synergy service of a sequencer that other sequencers control: it hands them its archived logs
	/// (the zip files in the log folder), tells them its network group place and machine, raises their exit
	/// and stack dump requests, and reports the exit progress back to its subscribers.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class SystemStartSequencerSynergyService : KeepAliveService, ISystemStartSequencerSynergyService
	{
		/// <summary>
		/// The service version: 3 gives the network group info, 4 the machine info, 5 takes the list of logs
		/// the requester already holds.
		/// </summary>
		private const int ServiceVersion = 5;

		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("SystemStartSequencerSynergyService", SourceLevels.Information);

		private readonly object m_lock = new object();
		/// <summary>
		/// The subscribers' callback channels, by connection ID.
		/// </summary>
		private readonly Dictionary<Guid, ISystemStartSequencerSynergyCallback> m_subscribers = new Dictionary<Guid, ISystemStartSequencerSynergyCallback>();
		/// <summary>
		/// The logs offered in each session since its last Subscribe, so that each request gives the next one.
		/// </summary>
		private readonly Dictionary<string, HashSet<string>> m_offeredLogs = new Dictionary<string, HashSet<string>>();
		/// <summary>
		/// The logs a requester reported saved; they are not offered again.
		/// </summary>
		private readonly HashSet<string> m_savedLogs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public class ExitRequestedEventArgs : EventArgs
		{
			public ExitRequestedEventArgs(bool shutdown)
			{
				Shutdown = shutdown;
			}

			/// <summary>
			/// Whether to shut the machine down rather than just exit.
			/// </summary>
			public bool Shutdown { get; }
		}

		public event EventHandler<ExitRequestedEventArgs> ExitRequested;

		public event EventHandler StackDumpRequested;

		/// <summary>
		/// Sends the exit progress to every subscriber; a subscriber that cannot be reached is dropped.
		/// </summary>
		public void InformSubscriberOfExitProgress(int progress)
		{
			List<KeyValuePair<Guid, ISystemStartSequencerSynergyCallback>> subscribers;
			lock (m_lock)
			{
				subscribers = m_subscribers.ToList();
			}
			foreach (KeyValuePair<Guid, ISystemStartSequencerSynergyCallback> subscriber in subscribers)
			{
				try
				{
					subscriber.Value.ReturnExitProgress(progress);
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, "InformSubscriberOfExitProgress: dropping subscriber {0}: {1}", subscriber.Key, e.Message);
					lock (m_lock)
					{
						m_subscribers.Remove(subscriber.Key);
					}
				}
			}
		}

		/// <summary>
		/// Registers the subscriber's callback and starts a new round of log requests in its session.
		/// </summary>
		/// <returns>0: subscribed.</returns>
		public int Subscribe(SynergyRemoteIdentification synergyRemote)
		{
			OperationContext context = OperationContext.Current;
			string sessionId = SessionId;
			bool newSubscriber;
			lock (m_lock)
			{
				newSubscriber = !m_subscribers.ContainsKey(synergyRemote.Guid);
				m_subscribers[synergyRemote.Guid] = context.GetCallbackChannel<ISystemStartSequencerSynergyCallback>();
				m_offeredLogs[sessionId] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			}
			if (newSubscriber)
			{
				context.Channel.Closed += (sender, e) => EndSession(synergyRemote.Guid, sessionId);
				context.Channel.Faulted += (sender, e) => EndSession(synergyRemote.Guid, sessionId);
			}
			s_trace.TraceEvent(TraceEventType.Information, 0, "Subscribe: {0} ({1}) subscribed", synergyRemote.MachineName, synergyRemote.Guid);
			return 0;
		}

		public SynergyServerIdentification ServerInfo()
		{
			return new SynergyServerIdentification { MachineName = Environment.MachineName };
		}

		public void RequestExit(bool shutdown)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "RequestExit: shutdown {0}", shutdown);
			ExitRequested?.Invoke(this, new ExitRequestedEventArgs(shutdown));
		}

		public void RequestStackDump()
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "RequestStackDump");
			StackDumpRequested?.Invoke(this, EventArgs.Empty);
		}

		public SynergyRemoteNetworkGroupInfo RequestNetworkGroupInfo()
		{
			return new SynergyRemoteNetworkGroupInfo
			{
				MachineRank = (int)NetworkGroupManager.Instance.GetMachineRank(),
				NetworkIndex = NetworkGroupManager.Instance.GetNetworkIndex()
			};
		}

		public SynergyRemoteMachineInfo RequestMachineInfo()
		{
			return new SynergyRemoteMachineInfo { MachineName = Environment.MachineName };
		}

		/// <summary>
		/// The next archived log (oldest name first) not yet offered in this session, not in the ignore list
		/// and not reported saved; null when there is none. A zip whose folder is still beside it is still
		/// being written and is left for later.
		/// </summary>
		public SynergyRemoteLogFileInfo RequestNextLogInfo(IEnumerable<string> ignoreFileList = null)
		{
			var ignored = new HashSet<string>(ignoreFileList ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
			var logFolder = new DirectoryInfo(SystemFilePaths.BaseLogFileDir);
			string sessionId = SessionId;
			lock (m_lock)
			{
				if (!m_offeredLogs.TryGetValue(sessionId, out HashSet<string> offered))
				{
					offered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
					m_offeredLogs[sessionId] = offered;
				}
				FileInfo next = !logFolder.Exists ? null : logFolder.EnumerateFiles("*.zip")
					.OrderBy(file => file.Name, StringComparer.Ordinal)
					.FirstOrDefault(file => !offered.Contains(file.Name) && !ignored.Contains(file.Name) && !m_savedLogs.Contains(file.Name) &&
											!Directory.Exists(Path.ChangeExtension(file.FullName, null)));
				if (next == null)
				{
					return null;
				}
				offered.Add(next.Name);
				return new SynergyRemoteLogFileInfo { FileName = next.Name, FileLength = next.Length };
			}
		}

		/// <summary>
		/// Up to length bytes of the log from index on; null when the log cannot be read.
		/// </summary>
		public SynergyRemoteLogFileSection RequestNextLogSection(string filename, long index, long length)
		{
			try
			{
				using (var stream = new FileStream(Path.Combine(SystemFilePaths.BaseLogFileDir, Path.GetFileName(filename)), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
				{
					stream.Position = index;
					var data = new byte[Math.Max(0, Math.Min(length, stream.Length - index))];
					int read = 0;
					int count;
					while (read < data.Length && (count = stream.Read(data, read, data.Length - read)) > 0)
					{
						read += count;
					}
					Array.Resize(ref data, read);
					return new SynergyRemoteLogFileSection { Index = index, Data = data };
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "RequestNextLogSection: cannot read {0}: {1}", filename, e.Message);
				return null;
			}
		}

		public void ReportSavedLog(string filename)
		{
			s_trace.TraceEvent(TraceEventType.Information, 0, "ReportSavedLog: {0}", filename);
			lock (m_lock)
			{
				m_savedLogs.Add(filename);
			}
		}

		public int Version()
		{
			return ServiceVersion;
		}

		/// <summary>
		/// The session of the call now running (empty outside a call).
		/// </summary>
		private static string SessionId => OperationContext.Current?.SessionId ?? string.Empty;

		private void EndSession(Guid connectionId, string sessionId)
		{
			lock (m_lock)
			{
				m_subscribers.Remove(connectionId);
				m_offeredLogs.Remove(sessionId);
			}
		}
	}
}
