using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkServiceManagerLib;
using Severity = PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace PRIRORA.SystemStartSequencerSynergyLib
{
	/// <summary>
	/// Works with the other system start sequencers on the network: collects their logs,
	/// requests stack dumps and requests them to exit or shut down.
	/// </summary>
	public class SystemStartSequencerSynergy : IDisposable
	{
		/// <summary>
		/// The trace source for SystemStartSequencerSynergy
		/// </summary>
		private static readonly Severity.SeverityTraceSource s_trace = new Severity.SeverityTraceSource("SystemStartSequencerSynergy", SourceLevels.Information);
		/// <summary>
		/// Gets the current overall exit progress
		/// </summary>
		private int CurrentExitProgress
		{
			get
			{
				lock (m_remoteExitProgresses)
				{
					// An empty dictionary counts as finished, so a run that registered no remote
					// ends the wait loop at once instead of waiting for the timeout.
					if (m_remoteExitProgresses.Count == 0)
					{
						//If there are no remote progresses then we are done.
						return 100;
					}

					int total = 0;
					foreach (int progress in m_remoteExitProgresses.Values)
					{
						total += progress;
					}

					// Integer division truncates the mean, so for example progresses of 100, 100
					// and 99 give 299 / 3 = 99, and the overall value only reaches 100 once every
					// remote reports 100.
					return total / m_remoteExitProgresses.Count;
				}
			}
		}
		/// <summary>
		/// A dictionary of remote exit progresses, mapped by connection ID
		/// </summary>
		private readonly Dictionary<Guid, int> m_remoteExitProgresses = new Dictionary<Guid, int>();
		/// <summary>
		/// Whether we have configured the exit progress or not.
		/// </summary>
		private bool m_remoteProgressesConfigured;
		/// <summary>
		/// Whether we have shutting down remotes or not.
		/// </summary>
		private bool m_shuttingDownRemotes = false;

		/// <summary>
		/// Clients keyed by target endpoint. Keeping clients around is more efficient because it avoids
		/// the overhead of constructing the endpoint object and preserves any established connections
		/// which are expensive to make.
		/// </summary>
		private readonly Dictionary<Uri, SystemStartSequencerSynergyClient> m_cachedClients = new Dictionary<Uri, SystemStartSequencerSynergyClient>();

		/// <summary>
		/// Maps a remote IP address to its slot number. The keys also feed endpoint lookup, and the
		/// slot is appended to the remote's log folder name.
		/// </summary>
		private readonly Dictionary<string, int> m_remoteClientIpAddresses = new Dictionary<string, int>();

		/// <summary>
		/// Auto-reset, so several signals that arrive while a log pass is running fold into a
		/// single further pass rather than queueing one pass each.
		/// </summary>
		private readonly AutoResetEvent m_waitForGetLogs = new AutoResetEvent(false);

		/// <summary>
		/// Settle down and wait for connections
		/// </summary>
		public SystemStartSequencerSynergy()
		{
			// Start the get logs thread.  Set to Lowest Priority so that it doesn't get in the way of
			// subscriptions happening or asking to find other remotes
			Thread GetLogsThread = new Thread(GetLogsFromOtherSystemStartSequencersThread)
			{
				IsBackground = true,
				Name = "Get Logs From Other System Start Sequencers",
				Priority = ThreadPriority.Lowest
			};
			// The thread blocks on m_waitForGetLogs until it is first signalled, so starting it
			// here does not fetch any logs until discovery or a remote address arrives.
			ThreadManager.Add(GetLogsThread);
			GetLogsThread.Start();

			AddCmds();

			// Subscribed after the thread has started, so a discovery signal is never lost.
			NetworkDatabase.Instance.DiscoveryComplete += NetworkDatabaseDiscoveryComplete;
		}

		/// <summary>
		/// Handles the discovery of new nodes from NetworkDatabase
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NetworkDatabaseDiscoveryComplete(object sender, DiscoveryCompleteEventArgs e)
		{
			// Only this discovery pass type triggers a log fetch; other pass types are ignored.
			if (e.DiscoveryPassType == DiscoveryPassType.Bring_On_Line_Zone)
			{
				s_trace.TraceEvent(TraceEventType.Verbose, 0, $"NetworkDatabaseDiscoveryComplete: Signalling thread to run from {e.DiscoveryPassType} discovery pass.");
				BackgroundGetLogsFromOtherSystemStartSequencers();
			}
		}

		/// <summary>
		/// Gets client for uri. Either creates a new one or gets one from cache if one is there.
		/// </summary>
		/// <param name="endpointUri"> The endpoint uri identifying the SystemStartSequencer </param>
		/// <returns> A client connected to the SystemStartSequencer at endpointUri </returns>
		private SystemStartSequencerSynergyClient GetClientForUri(Uri endpointUri)
		{
			lock (m_cachedClients)
			{
				SystemStartSequencerSynergyClient client;
				// A cached client that has dropped its connection is closed and replaced under the
				// same key, so callers always get a connected or freshly made client for the uri.
				if (m_cachedClients.ContainsKey(endpointUri))
				{
					client = m_cachedClients[endpointUri];
					if (!client.IsConnected)
					{
						client.Close();
						client = new SystemStartSequencerSynergyClient(endpointUri);
						m_cachedClients[endpointUri] = client;
					}
				}
				else
				{
					client = new SystemStartSequencerSynergyClient(endpointUri);
					m_cachedClients.Add(endpointUri, client);
				}
				return client;
			}
		}

		/// <summary>
		/// Finds all other SystemStartSequencers on the network
		/// </summary>
		/// <returns>All other SystemStartSequencers on the network</returns>
		private IEnumerable<Uri> FindOtherSystemStartSequencers()
		{
			// create a copy of the remote client IP addresses list so we don't oversubscribe the lock
			List<string> remoteClientIpAddressesCopy;
			lock (m_remoteClientIpAddresses)
			{
				remoteClientIpAddressesCopy = m_remoteClientIpAddresses.Keys.ToList();
			}

			// The lookup is deferred, so the network database is queried when the caller
			// enumerates, and addresses with no endpoint are dropped. The result may name an
			// endpoint twice if it is both grouped and found by IP.
			IEnumerable<Uri> originalEndpoints = remoteClientIpAddressesCopy
					.Select(ip => NetworkDatabase.Instance.FindEndpoint(typeof(ISystemStartSequencerSynergyService).ToString(), Uri.UriSchemeNetTcp, NetworkComponentType.Derived_System_Start_Synergy, ip))
					.WhereNotNull();
			return NetworkDatabase.Instance.FindAllGroupedEndpoints(typeof(ISystemStartSequencerSynergyService), NetworkComponentType.Derived_System_Start_Synergy)
									.Concat(originalEndpoints);
		}

		/// <summary>
		/// Adds the given IP address to the list of IP addresses that we can use to communicate with other SystemStartSequencers
		/// </summary>
		/// <param name="ipAddress"></param>
		public void AddRemoteClientIpAddressAndSlot(string ipAddress, int slot)
		{
			lock (m_remoteClientIpAddresses)
			{
				// A repeated address keeps the slot from its first registration, and the later
				// slot is ignored. A log fetch is still signalled either way.
				if (!m_remoteClientIpAddresses.ContainsKey(ipAddress))
				{
					m_remoteClientIpAddresses.Add(ipAddress, slot);
				}
			}

			//Now are remotes have changed trigger an attempt to get the remote logs. Asyncrhonously.
			BackgroundGetLogsFromOtherSystemStartSequencers();
		}

		/// <summary>
		/// Removing the address does not close any cached client; that happens on the next log pass
		/// when the endpoint is no longer found.
		/// </summary>
		public void RemoveRemoteClientIpAddress(string ipAddress)
		{
			lock (m_remoteClientIpAddresses)
			{
				m_remoteClientIpAddresses.Remove(ipAddress);
			}
		}

		/// <summary>
		/// Wait for the other system start sequencr processes to exit (or at least timeout).
		/// </summary>
		/// <param name="maxTimeoutMilliSec"> if no progress for this time, give up </param>
		public void WaitForOtherSystemStartSequencersToExit(int maxTimeoutMilliSec = 10000)
		{
			// Exit progress is set up by ExitOtherSystemStartSequencersThread. Without that setup
			// there is nothing to wait on, so this returns at once.
			if (!m_remoteProgressesConfigured)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "WaitForOtherSystemStartSequencersToExit: Remote progress not configured.");
				return;
			}

			int elapsedWithoutProgress = 0;

			//Give the remotes a chance to start their shutdown before checking on them. If we don't do this
			//then we might think they are exited because we haven't given them a chance to start shutting down yet.
			Thread.Sleep(1000);

			//Get the initial exit progress.
			int exitProgress = CurrentExitProgress;

			//Wait for the remotes to simulate an exit completion, or get bored
			while ((exitProgress < 100) && (elapsedWithoutProgress < maxTimeoutMilliSec))
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, $"WaitForOtherSystemStartSequencersToExit overall exit progress = {exitProgress} percent");

				//Lock this so that we display it safely. This will stop it being updated by the callback.
				lock (m_remoteExitProgresses)
				{
					foreach (KeyValuePair<Guid, int> kvp in m_remoteExitProgresses)
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, $"{kvp.Key} = {kvp.Value} percent");
					}
				}

				// The timeout counts only time without change. A remote that keeps reporting new
				// values extends the wait with no upper bound.
				int lastExitProgress = exitProgress;

				//Wait a little while before trying again
				Thread.Sleep(1000);

				//Get the updated exit progress.
				exitProgress = CurrentExitProgress;

				//If we haven't made progress, start the clock on the boredom timeout.
				//Otherwise reset it.
				if (exitProgress == lastExitProgress)
				{
					// Adds 1000 to match the one-second sleep, so maxTimeoutMilliSec is only
					// honoured to the nearest second. For example 10000 allows ten unchanged
					// polls.
					elapsedWithoutProgress += 1000;
				}
				else
				{
					elapsedWithoutProgress = 0;
				}
			}

			//Clear the dictionary for next time. shutdown or exit is a single use option.
			lock (this.m_remoteExitProgresses)
			{
				// Clearing and resetting the flag lets a later ExitOtherSystemStartSequencers call
				// set up again, since that call refuses while the flag is set.
				m_remoteExitProgresses.Clear();
			}

			//We need to put this back after each time we use it. It is single use only.
			m_remoteProgressesConfigured = false;
		}

		/// <summary>
		/// Exits the other SystemStartSequencers. Completes asynchronoiusly.
		/// </summary>
		/// <param name="shutdown">indciates whether to shutdown rather than just exit</param>
		public void ExitOtherSystemStartSequencers(bool shutdown)
		{
			// Set before the permission check, so even a refused request stops any further
			// background log fetching.
			m_shuttingDownRemotes = true;

			// check that asking the other machines to shutdown is allowed
			if (!NetworkGroupManager.Instance.CanRequestRemoteShutdown())
			{
				return;
			}

			if (m_remoteProgressesConfigured)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ExitOtherSystemStartSequencers: Remote progress is already configured.");
				return;
			}

			//We have to do this on a thread because some of the remote exit call might take a while to
			//timeout if the remote is offline. We don't want to block this other machine waiting for them.
			Task.Run(() => ExitOtherSystemStartSequencersThread(shutdown));

			//Wait until we've configured the exit handlers. We do this in an async manner because sometimes it was
			//taking so long that we missed the window between ExitOtherSystemStartSequencers and WaitForOtherSystemStartSequencersToExit
			//and not receiving any exit or shutdown messages.
			const int pollingInterval = 100;//ms
			// Polls for up to about one second while the worker thread registers with remotes. If
			// the worker is slower, the caller's next wait returns at once because the flag is
			// still false.
			for (int time = 0; !m_remoteProgressesConfigured && time < 1000/*ms*/; time += pollingInterval)
			{
				Thread.Sleep(pollingInterval);
			}
			if (!m_remoteProgressesConfigured)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"ExitOtherSystemStartSequencers: Timed out waiting for exit to set up.");
			}
		}

		/// <summary>
		/// Exit other system start sequencers helper that does the actual work from a thread
		/// </summary>
		private void ExitOtherSystemStartSequencersThread(bool shutdown)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("ExitOtherSystemStartSequencers");

				s_trace.TraceEvent(TraceEventType.Information, 0, "Exiting other SystemStartSequencers");

				//Lock this so that we don't  provess any exit progress updates before were finished setting it up.
				//This will stop it being updated by our callbacks.
				lock (this.m_remoteExitProgresses)
				{
					// Any entries left over are discarded, so progress reported by the previous
					// run no longer counts toward the average.
					m_remoteExitProgresses.Clear();
				}

				foreach (Uri endpoint in FindOtherSystemStartSequencers().Distinct())
				{
					SystemStartSequencerSynergyClient client = GetClientForUri(endpoint);

					s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Registering with SystemStartSequencer at {endpoint}");

					//Check this client can handle the progress callback in ExitOtherSystemStartSequencers before we try and use it.
					if (client.RegisterWithServer() == 0)
					{
						lock (m_remoteExitProgresses)
						{
							// The remote is entered at 0 before the exit request, so it holds the
							// average below 100 until it reports back.
							m_remoteExitProgresses.Add(client.Guid, 0);
						}

						s_trace.TraceEvent(TraceEventType.Information, 0, $"Requesting exit  for endpoint {endpoint}");


						// A handler is added each time this runs. A cached client reused over
						// several runs therefore carries the same handler more than once.
						client.Callback.ExitProgressUpdate += OnExitProgressUpdate;

						//We don't care about the progress.
						client.RequestServerExit(shutdown);
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, $"Registering failed for endpoint {endpoint}");
					}
				}

				// Set only after every endpoint has been tried. If an exception is thrown, the
				// flag stays false, and both the caller's polling and the wait give up.
				m_remoteProgressesConfigured = true;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "ExitOtherSystemStartSequencers encountered exception " + e.Message);
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Event handler for the exit progress update
		/// </summary>
		/// <param name="sender"> The object that is raising the event </param>
		/// <param name="e"> The ExitProgressEventArgs containing the remote endpoint and its progress </param>
		private void OnExitProgressUpdate(object sender, SystemStartSequencerSynergyCallback.ExitProgressEventArgs e)
		{
			lock (m_remoteExitProgresses)
			{
				// Progress from a connection not registered in this run is traced and dropped
				// rather than added, so it cannot skew the average.
				if (m_remoteExitProgresses.ContainsKey(e.Guid))
				{
					m_remoteExitProgresses[e.Guid] = e.Progress;
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, $"OnExitProgressUpdate: Got exit progress from an unexpected remote with ID {e.Guid}.");
				}
			}
		}

		/// <summary>
		/// Requests the stackdump of other system start sequencers.
		/// </summary>
		public void RequestStackDumpOfOtherSystemStartSequencers()
		{
			// check for no subscribers or peers which are not on the public network
			if (!NetworkGroupManager.Instance.CanRequestRemoteLogs())
			{
				return;
			}

			try
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, "StackDumping other SystemStartSequencers");

				foreach (Uri endpoint in FindOtherSystemStartSequencers())
				{
					SystemStartSequencerSynergyClient client = GetClientForUri(endpoint);

					s_trace.TraceEvent(TraceEventType.Verbose, 0, $"Registering with SystemStartSequencer at {endpoint}");

					if (client.RegisterWithServer() == 0)
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, $"Requesting StackDump from endpoint {endpoint}");

						client.RequestServerStackDump();
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, $"Registering failed for endpoint {endpoint}");
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "RequestStackDumpOfOtherSystemStartSequencers encountered WCF exception " + e.Message);
			}
		}

		/// <summary>
		/// Kick of a thread to get logs from other system start sequencers.
		/// </summary>
		private void BackgroundGetLogsFromOtherSystemStartSequencers()
		{
			m_waitForGetLogs.Set();
		}

		/// <summary>
		/// Closes and removes any cached clients whose endpoints are not in the given list of endpoints,
		/// so that clients for endpoints which are no longer available are not reused.
		/// </summary>
		/// <param name="endpointUris"> The list of open endpoint uris that we wish to retain in the cached clients collection </param>
		private void RemoveOfflineEndpoints(IEnumerable<Uri> endpointUris)
		{
			List<KeyValuePair<Uri, SystemStartSequencerSynergyClient>> cachedClientsOffline = null;

			lock (m_cachedClients)
			{
				// The endpoint list is passed in as an array, so the Contains lookup under the
				// lock does not query the network database again.
				cachedClientsOffline = m_cachedClients.Where(kvp => !endpointUris.Contains(kvp.Key)).ToList();
			}

			foreach (var offlineCachedClient in cachedClientsOffline)
			{
				// Close runs outside the lock so that a slow close does not block GetClientForUri.
				offlineCachedClient.Value.Close();

				lock (m_cachedClients)
				{
					m_cachedClients.Remove(offlineCachedClient.Key);
				}
			}
		}

		/// <summary>
		/// Request the logs from other system start sequencers.
		/// </summary>
		private void GetLogsFromOtherSystemStartSequencers()
		{
			try
			{
				//Trying to avoid calling this as clients are disconnecting.
				if (m_shuttingDownRemotes)
				{
					return;
				}

				int startGetLogsTick = Environment.TickCount;

				// check whether we have any subcribers which are not on the public network
				if (!NetworkGroupManager.Instance.CanRequestRemoteLogs())
				{
					return;
				}

				Uri[] allSystemStartSequencers = FindOtherSystemStartSequencers().ToArray();

				RemoveOfflineEndpoints(allSystemStartSequencers);

				s_trace.TraceEvent(TraceEventType.Verbose, 0, "Getting logs from other SystemStartSequencers");

				foreach (Uri endpoint in allSystemStartSequencers)
				{
					SystemStartSequencerSynergyClient client = GetClientForUri(endpoint);

					s_trace.TraceEvent(TraceEventType.Verbose, 0, "Registering with SystemStartSequencer at {0}", endpoint);

					if (client.RegisterWithServer() == 0)
					{
						//The remote version decides how the logs are requested.
						int remoteSssVersion = client.Version();

						//The local folder the logs of this remote are saved to.
						string remoteFolderName = GetRemoteLogFolderNameForClient(client);
						string localRemoteLogFolderPath = GetRemoteLogFolderPath(remoteFolderName);

						s_trace.TraceEvent(TraceEventType.Verbose, 0, "Requesting logs ({0})", endpoint);

						SynergyRemoteLogFile synRemoteLogFile;
						//Newer remotes are told which logs we already hold so that they are not sent again.
						while ((synRemoteLogFile = remoteSssVersion > 4
							? client.RequestNextLog(Directory.Exists(localRemoteLogFolderPath)
								? new DirectoryInfo(localRemoteLogFolderPath).EnumerateFiles("*.zip").Select(f => f.Name)
								: null)
							: client.RequestNextLog(null)) != null)
						{
							s_trace.TraceEvent(TraceEventType.Information, 0, "Received log file {0}:{1} ({2})", synRemoteLogFile.FileName, synRemoteLogFile.FileLength, endpoint);
							if (SaveRemoteLog(remoteFolderName, synRemoteLogFile.FileName, synRemoteLogFile.FileData, synRemoteLogFile.FileLength))
							{
								s_trace.TraceEvent(TraceEventType.Information, 0, "Successfully saved log file {0} ({1})", synRemoteLogFile.FileName, endpoint);
								// The remote is told about a log only when it was written locally.
								// A failed save is not reported, and the loop moves on to the next
								// log.
								client.ReportSavedLog(synRemoteLogFile.FileName);
							}
						}
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Error, 0, "Registering failed ({0})", endpoint);
					}
				}

				// TickCount differences stay correct across its wraparound as long as a pass lasts
				// under about 24.8 days.
				int duration = Environment.TickCount-startGetLogsTick;

				//Add some trace to let us know how long this takes
				if (duration > 10*1000/*10000ms*/)
				{
					s_trace.TraceEvent(TraceEventType.Warning, 0, $"GetLogsFromOtherSystemStartSequencers took {duration}ms which is longer than the discovery interval.");
				}
				else
				{
					s_trace.TraceEvent(TraceEventType.Verbose, 0, $"GetLogsFromOtherSystemStartSequencers took {duration}ms");
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Information, 0, $"GetLogsFromOtherSystemStartSequencers: encountered exception {e}");
			}
		}

		/// <summary>
		/// Thread which tries to get logs whenever BackgroundGetLogsFromOtherSystemStartSequencers is called.
		/// </summary>
		private void GetLogsFromOtherSystemStartSequencersThread()
		{
			try
			{
				ThreadManager.Add((string)null);
				// The stop conditions are checked only after a signal has been handled. Once
				// shutdown begins, the thread ends after at most one more pass following the next
				// signal.
				while (!LifetimeManagement.ApplicationHasBegunShuttingDown && !m_shuttingDownRemotes)
				{
					m_waitForGetLogs.WaitOne(Timeout.Infinite);
					GetLogsFromOtherSystemStartSequencers();
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, $"GetLogsFromOtherSystemStartSequencersThread: Got exception {e}");
			}
		}

		/// <summary>
		/// Retrieves folder name for a client endpoint.
		/// </summary>
		/// <param name="client"> The SSS client we need a sub-folder name for </param>
		/// <returns></returns>
		private string GetRemoteLogFolderNameForClient(SystemStartSequencerSynergyClient client)
		{
			// locals
			int remoteSssVersion;
			string remoteLogsFolderName = null;

			remoteSssVersion = client.Version();

			// try and request network group info (support from v3)
			SynergyRemoteNetworkGroupInfo networkGroupInfo = remoteSssVersion >= 3 ? client.RequestNetworkGroupInfo() : null;
			if (networkGroupInfo != null)
			{
				// The folder name is built up in stages. For example rank 2, index 1, machine name
				// PC and slot 3 give "2-1-PC-Slot3".
				remoteLogsFolderName = string.Format("{0}-{1}", networkGroupInfo.MachineRank, networkGroupInfo.NetworkIndex);
			}

			// try and request machine info (support from v4)
			SynergyRemoteMachineInfo machineInfo = remoteSssVersion >= 4 ? client.RequestMachineInfo() : null;
			if (machineInfo != null)
			{
				remoteLogsFolderName = string.IsNullOrEmpty(remoteLogsFolderName)
					? machineInfo.MachineName
					: remoteLogsFolderName + "-" + machineInfo.MachineName;
			}

			//Append the slot registered for the remote's IP address, if any.
			lock (m_remoteClientIpAddresses)
			{
				int userFriendlyRemoteSlot;
				if (m_remoteClientIpAddresses.TryGetValue(client.IpAddress, out userFriendlyRemoteSlot))
				{
					// If neither info call gave a name, this produces "-SlotN". That is not empty,
					// so the connection ID fallback below is then skipped.
					remoteLogsFolderName = $"{remoteLogsFolderName}-Slot{userFriendlyRemoteSlot}";
				}
			}

			// fallback to use connection id from client (legacy version)
			if (string.IsNullOrEmpty(remoteLogsFolderName))
			{
				remoteLogsFolderName = client.Guid.ToString();
			}

			return remoteLogsFolderName;
		}

		/// <summary>
		/// Retrieves the remote log folder path.
		/// </summary>
		/// <param name="folderName">Name of the folder.</param>
		/// <returns></returns>
		private string GetRemoteLogFolderPath(string folderName)
		{
			return Path.Combine(SystemFilePaths.BaseLogFileDir, "Remote", folderName);
		}

		/// <summary>
		/// Saves a remote log for the specified filepath folder and file name.
		/// </summary>
		/// <param name="folderName"> Name of the folder </param>
		/// <param name="fileName"> The filename </param>
		/// <param name="fileData"> The file data </param>
		/// <param name="fileLength"> Length of the file </param>
		/// <returns></returns>
		private bool SaveRemoteLog(string folderName, string fileName, byte[] fileData, long fileLength)
		{
			try
			{
				string filepath = GetRemoteLogFolderPath(folderName);
				string remoteLogRoot = Path.Combine(SystemFilePaths.BaseLogFileDir, "Remote");
				string fileFullPath = Path.Combine(filepath, fileName);
				// The folder and file names come from the remote. Both full paths must stay below
				// the Remote log folder, so names holding ".." or rooted paths are refused.
				if (!IsPathInsideFolder(filepath, remoteLogRoot) || !IsPathInsideFolder(fileFullPath, filepath))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "SaveRemoteLog rejected log file {0} for folder {1}", fileName, folderName);
					return false;
				}

				//Create it if it does not exist, this version will not throw a System.IO.IOException "directory already exists," on us.
				Directory.CreateDirectory(filepath);

				//Always over-write existing files as files we are requesting will be complete logs. We never request partial logs from the peer.
				using (BinaryWriter binWriter = new BinaryWriter(File.Open(fileFullPath, FileMode.Create, FileAccess.Write, FileShare.Read)))
				{
					// Only the first fileLength bytes are written. The cast to int limits a single
					// file to int.MaxValue bytes.
					binWriter.Write(fileData, 0, (int)fileLength);
				}
				return true;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "SaveRemoteLog encountered exception {0}", e.Message);
			}
			return false;
		}

		/// <summary>
		/// Checks whether a path lies below the given folder.
		/// </summary>
		private static bool IsPathInsideFolder(string path, string folder)
		{
			// The separator is appended so that a sibling whose name shares the prefix, such as
			// "Remote2", is not treated as inside "Remote".
			string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Adds the command shell commands for SSS.
		/// </summary>
		private void AddCmds()
		{
			CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel("SYNergyClient", "System Start Sequencer Synergy client end diagnostic");

			level.AddCmd(new Cmd("ListRemote", "List Remote System Start Sequencers", ListRemoteCmd));
			level.AddCmd(new Cmd("GetLogFiles", "Retrieve Log files from remote sequencers", GetLogsCmd));
			level.AddCmd(new Cmd("TriggerStackDump", "Request remote sequencers StackDump all apps", TriggerStackDumpCmd));
			level.AddCmd(new Cmd("ExitRemote", "Exit connected remote sequencers", ExitRemoteCmd));
			level.AddCmd(new Cmd("ShutDownRemote", "Shutdown connected remote sequencers", ShutdownRemoteCmd));
			level.AddCmd(new Cmd("CachedClients", "Show the cached clients we have", ShowCachedClientsCmd));

		}

		private void GetLogsCmd()
		{
			Console.WriteLine("Requesting logs from other System Start Sequencers..");
			BackgroundGetLogsFromOtherSystemStartSequencers();
		}

		private void ListRemoteCmd()
		{
			Console.WriteLine("Listing remotes:");
			List<Uri> endpoints = FindOtherSystemStartSequencers().ToList();
			Console.WriteLine("  Endpoints found: {0}", endpoints.Count);
			foreach (Uri endpoint in endpoints)
			{
				Console.WriteLine("    Endpoint: {0}", endpoint);
			}
		}

		private void TriggerStackDumpCmd()
		{
			Console.WriteLine("Requesting other System Start Sequencers request stack dumps of their apps.");
			RequestStackDumpOfOtherSystemStartSequencers();
		}

		private void BackgroundTriggerRemoteExit(bool shutdown)
		{
			// Runs on a pool thread because the exit step polls for up to a second and the wait
			// then sleeps for several seconds, which would otherwise block the command shell.
			Task.Run(() =>
			{
				try
				{
					ThreadManager.AddAndSetDebugName("TriggerRemoteExitThread");
					ExitOtherSystemStartSequencers(shutdown);
					WaitForOtherSystemStartSequencersToExit(10 * 1000/*10000ms*/);
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "TriggerRemoteExitThread: Got exception: {0}", e);
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			});
		}

		private void ExitRemoteCmd()
		{
			BackgroundTriggerRemoteExit(false);
		}

		private void ShutdownRemoteCmd()
		{
			BackgroundTriggerRemoteExit(true);
		}

		private void ShowCachedClientsCmd()
		{
			Console.WriteLine("Cached clients:");
			lock (m_cachedClients)
			{
				foreach (KeyValuePair<Uri, SystemStartSequencerSynergyClient> kvp in m_cachedClients)
				{
					Console.WriteLine("  Uri:{0} Client:[{1}]", kvp.Key, kvp.Value);
				}
			}
		}

		/// <summary>
		/// Cleanup before garbage collection
		/// </summary>
		/// <param name="canDisposeManagedResources">indicates managed resources can be disposed</param>
		protected virtual void Dispose(bool canDisposeManagedResources)
		{
			if (canDisposeManagedResources)
			{
				// Disposing the event while the log thread still waits on it, or while a later
				// signal calls Set, makes those calls throw. The log thread catches this and ends.
				m_waitForGetLogs.Dispose();
			}
		}

		/// <summary>
		/// Cleanup now rather than waiting for the GC to get us.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			//Inform the GC that the cleanup is already taken care of and it is not necessary for it call SystemStartSequencerSynergy's finalizer during collection.
			GC.SuppressFinalize(this);
		}

	}
}
