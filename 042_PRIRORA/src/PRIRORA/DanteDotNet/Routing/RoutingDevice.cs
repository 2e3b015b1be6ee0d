/*
 * Wraps one remote Dante device for routing: it opens, reopens and closes the remote connection,
 * tracks whether the device is online, and turns state changes into retries and refreshes. Public
 * requests are not run inline; they are queued on the shared Devices work queue under this
 * device's resource id, and result callbacks resubmit or reopen on failure. Three per-instance
 * timers drive pings, component refreshes and debounced subscription batches, and they run only
 * while the state is Ready. A static timer shared by all instances watches devices that linger in
 * Resolved. Requests that outlive their timeout are cancelled and, where a resubmission callback
 * was set, sent again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using global::DanteDotNet;
using PRIRORA.DanteDotNet.Browsing;
using static PRIRORA.DanteDotNet.Browsing.Browser;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using DanteSubscription = DanteFacade.Routing.DanteSubscription;

namespace PRIRORA.DanteDotNet.Routing
{
	/// <summary>
	/// Holds thirteen status handlers, tx and rx channel sets and a pending subscription batch per
	/// device, and registers every constructed instance in a static list until it is disposed.
	/// </summary>
	public sealed class RoutingDevice : Device
	{
		/// <summary>
		/// Serialises every trace call from all instances, because a filtered trace briefly changes
		/// the shared switch level and must not interleave with other traces.
		/// </summary>
		private static readonly object traceLock;
		private static readonly SeverityTraceSource traceSource;
		internal const string generatorID = ".";
		private readonly Devices devices;
		private DateTime resolvedTime;
		/// <summary>
		/// One timer for all instances, started once in the static constructor; instances attach
		/// their handler only after reaching Resolved and detach it once it has run its check.
		/// </summary>
		private static readonly Timer deviceStateRefreshTimer;
		private static readonly DeviceComponentId[] allComponentIds;
		/// <summary>
		/// Collects Dante and AES67 subscriptions between timer ticks; every access locks on this
		/// object.
		/// </summary>
		private readonly SubscriptionBatch subscriptionBatch = new SubscriptionBatch();
		private const uint RequestTimeoutMs = 10000u;
		private const uint PingTimeoutMs = 1000u;
		private const int DeviceStateRefreshIntervalMs = 3000;
		private const int SubscriptionBatchIntervalMs = 200;
		/// <summary>
		/// A batch is flushed before it would hold more than this many subscriptions of one kind,
		/// so each kind never exceeds 128 entries per send.
		/// </summary>
		private const int MaxSubscriptionBatchSize = 128;
		private const int ResubmitDelayMs = 5000;
		private readonly Timer subscriptionBatchTimer;
		private readonly Timer keepaliveTimer;
		private readonly Timer componentUpdateTimer;
		/// <summary>
		/// Every constructed RoutingDevice, open or not, until Dispose removes it; the list itself
		/// is the lock object.
		/// </summary>
		private static readonly List<RoutingDevice> allRoutingDevices;
		private bool hasValidChannels;
		private readonly List<IDeviceStatusHandler> deviceStatusHandlers;
		/// <summary>
		/// Stays null until the first Online status arrives; ApplyNetworkStatus treats null as not
		/// yet known.
		/// </summary>
		private bool? isOnline;

		private readonly DeviceTxChannels deviceTxChannels;
		private readonly DeviceRxChannels deviceRxChannels;
		private readonly DeviceNetworkInterfacesHandler networkInterfacesHandler;
		private readonly DeviceManufacturerVersionsHandler manufacturerVersionsHandler;
		private readonly DeviceRoutingReadyHandler routingReadyHandler;
		private readonly DeviceSampleRateHandler sampleRateHandler;
		private readonly DeviceSwitchVlanConfigHandler switchVlanConfigHandler;
		private readonly DeviceAudioInterfaceStatusHandler audioInterfaceStatusHandler;
		private readonly DeviceClockingStatusHandler clockingStatusHandler;
		private readonly DeviceInterfaceStatsHandler interfaceStatsHandler;
		private readonly DeviceMasterStatusHandler masterStatusHandler;
		private readonly DeviceRxChannelRxErrorHandler rxChannelRxErrorHandler;
		private readonly DeviceRxFlowErrorChangeHandler rxFlowErrorChangeHandler;
		private readonly DeviceTopologyChangeHandler topologyChangeHandler;
		private readonly DeviceUnicastClockingStatusHandler unicastClockingStatusHandler;
		/// <summary>
		/// Runs once per process: creates and starts the shared refresh timer, caches all component
		/// ids for the update loop, and hands the trace source to the base Device.
		/// </summary>
		static RoutingDevice()
		{
			traceLock = new();
			traceSource = new("RoutingDevice", SourceLevels.Information);
			deviceStateRefreshTimer = new(3000d);
			allComponentIds = Enum.GetValues(typeof(DeviceComponentId)).Cast<DeviceComponentId>().ToArray();
			allRoutingDevices = new List<RoutingDevice>();
			deviceStateRefreshTimer.Start();
			Device.SetTrace(traceSource);
		}

		/// <summary>
		/// Builds the channel sets and handlers before any timer exists; all three timers start
		/// disabled and are enabled only by HandleStateChanged when the state becomes Ready.
		/// </summary>
		internal RoutingDevice(Devices devices)
			: base(DanteAPI.NetworkInterfaceManager.NetworkInterfaceIndices, devices)
		{
			this.devices = devices;
			deviceTxChannels = new DeviceTxChannels(GetTxChannels);
			deviceRxChannels = new DeviceRxChannels(GetRxChannels);
			// Each handler is also stored in its own field, so it can be reached by name and by
			// the list used for ValidateStatus and Dispose.
			deviceStatusHandlers = new List<IDeviceStatusHandler>
			{
				(networkInterfacesHandler = new DeviceNetworkInterfacesHandler(this, traceSource)),
				(manufacturerVersionsHandler = new DeviceManufacturerVersionsHandler(this, traceSource)),
				(routingReadyHandler = new DeviceRoutingReadyHandler(this, traceSource)),
				(sampleRateHandler = new DeviceSampleRateHandler(this, traceSource)),
				(switchVlanConfigHandler = new DeviceSwitchVlanConfigHandler(this, traceSource)),
				(audioInterfaceStatusHandler = new DeviceAudioInterfaceStatusHandler(this, traceSource)),
				(clockingStatusHandler = new DeviceClockingStatusHandler(this, traceSource)),
				(interfaceStatsHandler = new DeviceInterfaceStatsHandler(this, traceSource)),
				(masterStatusHandler = new DeviceMasterStatusHandler(this, traceSource)),
				(rxChannelRxErrorHandler = new DeviceRxChannelRxErrorHandler(this, traceSource)),
				(rxFlowErrorChangeHandler = new DeviceRxFlowErrorChangeHandler(this, traceSource)),
				(topologyChangeHandler = new DeviceTopologyChangeHandler(this, traceSource)),
				(unicastClockingStatusHandler = new DeviceUnicastClockingStatusHandler(this, traceSource))
			};
			// Either channel set changing its obtained state recomputes HasValidChannels; Dispose
			// removes these handlers again.
			DeviceRxChannels.HasObtainedChannelsChanged += HandleRxChannelsObtainedChanged;
			DeviceTxChannels.HasObtainedChannelsChanged += HandleTxChannelsObtainedChanged;
			// Single-shot timer: each SetSubscription call restarts it, so a batch is sent 200 ms
			// after the last addition.
			subscriptionBatchTimer = new Timer
			{
				Interval = 200d,
				Enabled = false,
				AutoReset = false
			};
			subscriptionBatchTimer.Elapsed += SubscriptionBatchTimerElapsed;
			// Auto-repeating, with a random interval that KeepaliveTimerElapsed draws again on
			// every tick.
			keepaliveTimer = new Timer
			{
				Interval = GetKeepaliveInterval(),
				Enabled = false,
				AutoReset = true
			};
			keepaliveTimer.Elapsed += KeepaliveTimerElapsed;
			componentUpdateTimer = new Timer
			{
				Interval = GetComponentUpdateInterval(),
				Enabled = false,
				AutoReset = true
			};
			componentUpdateTimer.Elapsed += ComponentUpdateTimerElapsed;
			// Adding under the lock keeps GetAllRoutingDevices and Dispose from seeing the list
			// mid-change.
			lock (allRoutingDevices)
			{
				allRoutingDevices.Add(this);
			}
		}

		private Devices Devices => devices;

		public static IEnumerable<RoutingDevice> GetAllOpenRoutingDevices()
		{
			return Device.GetAllOpenDevices().OfType<RoutingDevice>();
		}

		/// <summary>
		/// Returns a copy taken under the lock, so callers may enumerate it while devices are added
		/// or disposed.
		/// </summary>
		public static IEnumerable<RoutingDevice> GetAllRoutingDevices()
		{
			List<RoutingDevice> list;
			lock (allRoutingDevices)
			{
				list = new List<RoutingDevice>(allRoutingDevices);
			}
			return list;
		}

		private List<IDeviceStatusHandler> DeviceStatusHandlers => deviceStatusHandlers;

		public bool? IsOnline
		{
			get
			{
				return isOnline;
			}
			private set
			{
				isOnline = value;
			}
		}

		internal string ExitDevice => Names.ProvisionalName;

		/// <summary>
		/// Adds the retry handler to the request's callback, so each failed result queues the same
		/// request again.
		/// </summary>
		public void RequestOpenRemote(OpenRemoteRequest request)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, "RequestOpenRemote " + request.Name, Array.Empty<object>());
			request.Callback += HandleOpenRemoteResultAsync;
			Devices.EnqueueRequestWork(() => OpenRemote(request), GetResourceId(), true);
		}

		/// <summary>
		/// Success or AlreadyExists ends the retries. Otherwise, treating Age as milliseconds as
		/// its comparison with ResubmitDelayMs does, a request aged 1200 waits 3800 more, so
		/// resubmission happens no sooner than 5000 after the request began.
		/// </summary>
		private async void HandleOpenRemoteResultAsync(OpenRemoteRequest request)
		{
			if (request.WasSuccessful || request.Result == Result.AlreadyExists)
			{
				return;
			}
			// A request already older than the delay is resubmitted without waiting.
			if (request.Age < ResubmitDelayMs)
			{
				await Task.Delay(ResubmitDelayMs - (int)request.Age).ConfigureAwait(false);
			}
			request.ResetForResubmission();
			Devices.EnqueueRequestWork(() => OpenRemote(request), GetResourceId(), true);
		}

		/// <summary>
		/// A null name means reopen under the current provisional name; callerName only feeds the
		/// trace.
		/// </summary>
		private void RequestReopenRemote(string name = null, [CallerMemberName]string callerName = "")
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, "RequestReopenRemote " + DebugName + " from " + callerName, Array.Empty<object>());
			if (name == null)
			{
				name = Names.ProvisionalName;
			}
			ReopenRemoteRequest request = new ReopenRemoteRequest(name, DanteAPI.DomainHandler.IsInManagedDomain())
			{
				Callback = HandleReopenRemoteResultAsync
			};
			Devices.EnqueueRequestWork(() => ReopenRemote(request), GetResourceId(), true);
		}

		/// <summary>
		/// Same retry rule as the open path: a failed reopen is delayed to at least 5000 of age,
		/// reset, and queued again.
		/// </summary>
		private async void HandleReopenRemoteResultAsync(ReopenRemoteRequest request)
		{
			if (request.WasSuccessful || request.Result == Result.AlreadyExists)
			{
				return;
			}
			if (request.Age < ResubmitDelayMs)
			{
				await Task.Delay(ResubmitDelayMs - (int)request.Age).ConfigureAwait(false);
			}
			request.ResetForResubmission();
			Devices.EnqueueRequestWork(() => ReopenRemote(request), GetResourceId(), true);
		}

		/// <summary>
		/// The close is queued rather than run directly, so it is ordered after work already queued
		/// for this device.
		/// </summary>
		private void RequestClose()
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, "RequestClose " + DebugName, Array.Empty<object>());
			Devices.EnqueueRequestWork(new Action(base.Close), GetResourceId(), true);
		}

		/// <summary>
		/// The reset message is queued first and the reopen afterwards, so the reopen runs after
		/// the reset has been sent.
		/// </summary>
		public void RequestSystemReset(SystemResetMode mode, [CallerMemberName]string callerName = "")
		{
			Devices.EnqueueRequestWork(() =>
			{
				TraceDeviceEvent(TraceEventType.Warning, 0, string.Format("{0} is requesting a system reset of the remote device with mode {1} on behalf of {2}.", DebugName, mode, callerName), Array.Empty<object>());
				CheckTreeNode(() => new SystemResetControlMessageFactory().BuildControlMessage(ExitDevice, mode), "RequestSystemReset");
			}, GetResourceId());
			RequestReopenRemote(null, "RequestSystemReset");
		}

		/// <summary>
		/// No callback is attached, so a failed rename is not retried here.
		/// </summary>
		public void RequestRename(string newName)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, "RequestRename " + DebugName + " -> " + newName, Array.Empty<object>());
			RenameRemoteRequest request = new RenameRemoteRequest(newName, DanteAPI.DomainHandler.IsInManagedDomain());
			Devices.EnqueueRequestWork(() => RenameRemote(request), GetResourceId(), true);
		}

		/// <summary>
		/// Queued with a zero resource id and false, unlike the per-device requests.
		/// </summary>
		public void RequestTraceRxFlows()
		{
			Devices.EnqueueRequestWork(new Action(base.TraceRxFlows), IntPtr.Zero, false);
		}

		/// <summary>
		/// Only traces the stale connections and reopens; the connections themselves are not used
		/// further.
		/// </summary>
		internal void OrderMenu(PerNetworkResources<DeviceConnection> connections)
		{
			PriroraAssert.Assert(connections != null);
			TraceDeviceEvent(TraceEventType.Verbose, 0, "Reopening connection to Dante device " + DebugName + " because connections are stale: " + connections.ToCommaSeparatedString() + ".", Array.Empty<object>());
			RequestReopenRemote(null, "HandleNetworkConnectionsBecomeStale");
		}

		/// <summary>
		/// The base handler runs before StateChanged is raised. Entering Resolved arms the
		/// stale-Resolved check, Ready revalidates every status handler, and Opened while known
		/// offline queues a close.
		/// </summary>
		protected override void HandleStateChanged(DeviceState oldState, DeviceState newState)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("Device {0} state is now {1}", DebugName, newState), Array.Empty<object>());
			base.HandleStateChanged(oldState, newState);
			OnStateChanged(new RoutingDeviceStateChangeEventArgs(oldState, newState));
			switch (newState)
			{
			case DeviceState.Resolved:
				// DeviceStateRefreshTimerElapsedHandler measures the 3000 ms grace period from
				// this moment.
				resolvedTime = DateTime.Now;
				deviceStateRefreshTimer.Elapsed += DeviceStateRefreshTimerElapsedHandler;
				break;
			case DeviceState.Ready:
				// Entering Ready revalidates every status handler.
				foreach (IDeviceStatusHandler statusHandler in DeviceStatusHandlers)
				{
					statusHandler.ValidateStatus();
				}
				break;
			case DeviceState.Opened:
			{
				bool? flag = IsOnline;
				bool flag2 = false;
				// Reaching Opened while known offline triggers a close request; a device whose
				// online state is null or true is left open here.
				if (flag.GetValueOrDefault() == flag2 & flag.HasValue)
				{
					RequestClose();
				}
				break;
			}
			}
			// Any state other than Ready stops pings and component refreshes.
			keepaliveTimer.Enabled = newState == DeviceState.Ready;
			componentUpdateTimer.Enabled = newState == DeviceState.Ready;
		}

		/// <summary>
		/// Pings only a device known online and Ready; the ping result goes to HandlePingResult,
		/// which reports it to the browser.
		/// </summary>
		private void KeepaliveTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				// A tick may already be pending when the timer is disabled, so Enabled is checked
				// again before any work is queued.
				if (keepaliveTimer.Enabled)
				{
					bool? flag = IsOnline;
					bool flag2 = true;
					if (flag.GetValueOrDefault() == flag2 & flag.HasValue && State == DeviceState.Ready)
					{
						PingRequest pingRequest = new PingRequest { Callback = HandlePingResult };
						Devices.EnqueueRequestWork(() => Ping(pingRequest), GetResourceId(), false);
					}
				}
				// Redrawing the interval on every tick spreads devices' pings apart instead of
				// letting them line up.
				keepaliveTimer.Interval = GetKeepaliveInterval();
			}
			catch (Exception ex)
			{
				TraceDeviceEvent(TraceEventType.Error, 0, string.Format("{0} failed with {1}", "KeepaliveTimerElapsed", ex), Array.Empty<object>());
			}
		}

		/// <summary>
		/// (NextDouble − 0.5) × 0.5 lies in [−0.25, 0.25), giving 3750 to below 6250 ms; a draw of
		/// 0.9 gives 0.2 and 6000 ms.
		/// </summary>
		private static double GetKeepaliveInterval()
		{
			double num = (new Random().NextDouble() - 0.5) * 0.5;
			return 5000.0 + 5000.0 * num;
		}

		/// <summary>
		/// For a device that is online and Ready, marks the components GetComponentsForUpdating
		/// returns as stale, then queues an update for every component id.
		/// </summary>
		private void ComponentUpdateTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				if (componentUpdateTimer.Enabled)
				{
					bool? flag = IsOnline;
					bool flag2 = true;
					if (flag.GetValueOrDefault() == flag2 & flag.HasValue && State == DeviceState.Ready)
					{
						// The mark-stale work is queued before the updates, so the updates queued
						// below run after the components are marked.
						foreach (KeyValuePair<DeviceComponentId, uint[]> current in GetComponentsForUpdating())
						{
							Devices.EnqueueRequestWork(() => MarkComponentAsStale(current.Key, current.Value));
						}
						// Goes over every value of DeviceComponentId, whether or not it was marked
						// stale above.
						foreach (DeviceComponentId componentId in allComponentIds)
						{
							UpdateStaleComponent(componentId);
						}
					}
				}
				componentUpdateTimer.Interval = GetComponentUpdateInterval();
			}
			catch (Exception ex)
			{
				TraceDeviceEvent(TraceEventType.Error, 0, string.Format("{0} failed with {1}", "ComponentUpdateTimerElapsed", ex), Array.Empty<object>());
			}
		}

		/// <summary>
		/// (NextDouble − 0.5) × 0.2 lies in [−0.1, 0.1), giving 450 to below 550 ms; a draw of 0.25
		/// gives −0.05 and 475 ms.
		/// </summary>
		private static double GetComponentUpdateInterval()
		{
			double num = (new Random().NextDouble() - 0.5) * 0.2;
			return 500.0 + 500.0 * num;
		}

		/// <summary>
		/// Runs on every tick of the shared 3000 ms timer while attached. Within 3000 ms of
		/// resolvedTime it does nothing; after that it detaches itself and, if the device is online
		/// and still in Resolved, requests a reopen.
		/// </summary>
		private void DeviceStateRefreshTimerElapsedHandler(object sender, ElapsedEventArgs e)
		{
			try
			{
				TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0}: DeviceState is currently {1} for {2}", "DeviceStateRefreshTimerElapsedHandler", State, DebugName), Array.Empty<object>());
				// A tick soon after Resolved returns early and leaves the handler attached for the
				// next tick.
				if ((DateTime.Now - resolvedTime).TotalMilliseconds < 3000.0)
				{
					return;
				}
				// Detached before the check, so each entry into Resolved triggers at most one
				// reopen from this handler.
				deviceStateRefreshTimer.Elapsed -= DeviceStateRefreshTimerElapsedHandler;
				bool? flag = IsOnline;
				bool flag2 = true;
				if (flag.GetValueOrDefault() == flag2 & flag.HasValue && State == DeviceState.Resolved)
				{
					TraceDeviceEvent(TraceEventType.Warning, 0, "Reopening device " + DebugName + " as it didn't reach the Resolved DeviceState.", Array.Empty<object>());
					RequestReopenRemote(null, "DeviceStateRefreshTimerElapsedHandler");
				}
			}
			catch (Exception ex)
			{
				TraceDeviceEvent(TraceEventType.Error, 0, string.Format("{0} failed with {1}", "DeviceStateRefreshTimerElapsedHandler", ex), Array.Empty<object>());
			}
		}

		/// <summary>
		/// Returns false only when no ConMon client exists; otherwise the message from
		/// messageFactory is sent, and its callback only traces the outcome.
		/// </summary>
		internal bool CheckTreeNode(Func<TxMessage> messageFactory, [CallerMemberName]string callerName = "")
		{
			PriroraAssert.Assert(messageFactory != null);
			ConMon.Client conMonClient = DanteAPI.ConMonClient;
			if (conMonClient == null)
			{
				TraceDeviceEvent(TraceEventType.Warning, 0, string.Format("{0}: no ConMon Client for comms ({1}).", callerName, this), Array.Empty<object>());
				return false;
			}
			// The factory is called here, after the client check, so no message is built when
			// there is no client.
			conMonClient.RequestSendControlMessage(new TxMessageRequest(messageFactory())
			{
				Callback = request =>
				{
					TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("SendConMonControlMessage sending {0}.{1} {2}", DebugName, callerName, request), Array.Empty<object>());
					if (!request.WasSuccessful)
					{
						TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0}.{1} {2} failed with {3}", DebugName, callerName, request, request.ResultString), Array.Empty<object>());
					}
				}
			});
			// True means the send was requested, not that it succeeded.
			return true;
		}

		/// <summary>
		/// For NodeAdded and NodeModified alike, a device with a provisional name that differs
		/// ordinally from the browsed name is reopened under the browsed name; other activity types
		/// are ignored.
		/// </summary>
		internal void UnregisterSolution(ActivityType browsingEvent, DanteFacade.Browsing.Device browsedDevice)
		{
			switch (browsingEvent)
			{
			case ActivityType.NodeAdded:
				if (Names.HasProvisionalName && !browsedDevice.Name.Equals(Names.ProvisionalName, StringComparison.Ordinal))
				{
					TraceDeviceEvent(TraceEventType.Information, 0, "Routing device \"" + DebugName + "\" has changed its name to \"" + browsedDevice.Name + "\"", Array.Empty<object>());
					TraceDeviceEvent(TraceEventType.Verbose, 0, "All names: " + Names.ToFullString(), Array.Empty<object>());
					RequestReopenRemote(browsedDevice.Name, "HandleBrowsingEvent");
				}
				break;
			case ActivityType.NodeModified:
				if (Names.HasProvisionalName && !browsedDevice.Name.Equals(Names.ProvisionalName, StringComparison.Ordinal))
				{
					TraceDeviceEvent(TraceEventType.Information, 0, "Routing device \"" + DebugName + "\" has changed its name to \"" + browsedDevice.Name + "\"", Array.Empty<object>());
					TraceDeviceEvent(TraceEventType.Verbose, 0, "All names: " + Names.ToFullString(), Array.Empty<object>());
					RequestReopenRemote(browsedDevice.Name, "HandleBrowsingEvent");
				}
				break;
			}
		}

		/// <summary>
		/// Base handling runs before CanCommunicateChanged is raised.
		/// </summary>
		protected override void HandleCanCommunicateChanged()
		{
			base.HandleCanCommunicateChanged();
			OnCanCommunicateChanged();
		}

		/// <summary>
		/// After the base closing logic, any work still queued for this resource id is dropped.
		/// </summary>
		protected override void HandleClosing(nint resourceId)
		{
			base.HandleClosing(resourceId);
			Devices.RemoveWorkForDevice(resourceId, DebugName);
		}

		/// <summary>
		/// NameChanged carries the old name and the provisional name as it stands after the base
		/// rename.
		/// </summary>
		protected override void HandleRenamed(string oldName)
		{
			base.HandleRenamed(oldName);
			TraceDeviceEvent(TraceEventType.Verbose, 0, "HandleRenamed: names are " + Names.ToFullString(), Array.Empty<object>());
			OnNameChanged(new RenameEventArgs(oldName, Names.ProvisionalName));
		}

		/// <summary>
		/// While IsOnline is null, only an Online status sets it to true; Offline and Unknown leave
		/// it null. Once known, Unknown is ignored and a real change either reopens the device or
		/// closes it.
		/// </summary>
		public void ApplyNetworkStatus(NodeNetworkStatus nodeStatus)
		{
			bool flag = nodeStatus == NodeNetworkStatus.Online;
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0} received status {1}", DebugName, nodeStatus), Array.Empty<object>());
			// Coming online for the first time triggers no reopen; the first open happens through
			// RequestOpenRemote.
			if (!IsOnline.HasValue)
			{
				if (flag)
				{
					IsOnline = true;
				}
				return;
			}
			// Example: IsOnline true and status Offline sets false and queues a close; a repeated
			// Offline changes nothing.
			if (nodeStatus != NodeNetworkStatus.Unknown && IsOnline.Value != flag)
			{
				IsOnline = flag;
				if (flag)
				{
					HandleComeBackOnline();
					return;
				}
				HandleGoneOffline();
			}
		}

		private void HandleComeBackOnline()
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, DebugName + " has come back online", Array.Empty<object>());
			RequestReopenRemote(null, "HandleComeBackOnline");
		}

		private void HandleGoneOffline()
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, DebugName + " has gone offline", Array.Empty<object>());
			RequestClose();
		}

		public DeviceTxChannels DeviceTxChannels => deviceTxChannels;

		public DeviceRxChannels DeviceRxChannels => deviceRxChannels;

		/// <summary>
		/// The setter raises HasValidChannelsChanged only when the value actually changes.
		/// </summary>
		public bool HasValidChannels
		{
			get
			{
				return hasValidChannels;
			}
			private set
			{
				if (hasValidChannels == value)
				{
					return;
				}
				hasValidChannels = value;
				OnHasValidChannelsChanged();
			}
		}

		/// <summary>
		/// Channels are never valid before the capabilities are queried or while the state is below
		/// Ready.
		/// </summary>
		private void UpdateHasValidChannels()
		{
			if (!CapabilitiesQueried)
			{
				HasValidChannels = false;
				return;
			}
			if (State < DeviceState.Ready)
			{
				HasValidChannels = false;
				return;
			}
			// A direction with zero channels counts as valid: with 0 rx channels and 8 tx channels
			// not yet obtained the result is false, and it becomes true once tx channels are
			// obtained.
			HasValidChannels = (RxChannelCount == 0 || DeviceRxChannels.HasObtainedChannels)
				&& (TxChannelCount == 0 || DeviceTxChannels.HasObtainedChannels);
		}

		public IReadOnlyList<IDeviceStatusHandler> StatusHandlers => DeviceStatusHandlers.AsReadOnly();

		public DeviceNetworkInterfacesHandler NetworkInterfacesHandler => networkInterfacesHandler;

		public DeviceManufacturerVersionsHandler ManufacturerVersionsHandler => manufacturerVersionsHandler;

		public DeviceRoutingReadyHandler RoutingReadyHandler => routingReadyHandler;

		public DeviceSampleRateHandler SampleRateHandler => sampleRateHandler;

		public DeviceSwitchVlanConfigHandler SwitchVlanConfigHandler => switchVlanConfigHandler;

		public DeviceAudioInterfaceStatusHandler AudioInterfaceStatusHandler => audioInterfaceStatusHandler;

		public DeviceClockingStatusHandler ClockingStatusHandler => clockingStatusHandler;

		public DeviceInterfaceStatsHandler InterfaceStatsHandler => interfaceStatsHandler;

		public DeviceMasterStatusHandler MasterStatusHandler => masterStatusHandler;

		public DeviceRxChannelRxErrorHandler RxChannelRxErrorHandler => rxChannelRxErrorHandler;

		public DeviceRxFlowErrorChangeHandler RxFlowErrorChangeHandler => rxFlowErrorChangeHandler;

		public DeviceTopologyChangeHandler TopologyChangeHandler => topologyChangeHandler;

		public DeviceUnicastClockingStatusHandler UnicastClockingStatusHandler => unicastClockingStatusHandler;

		protected override void RefreshTxChannels()
		{
			DeviceTxChannels.RefreshChannels();
		}

		protected override void RefreshTxLabels()
		{
			DeviceTxChannels.RefreshLabels();
		}

		protected override void RefreshRxChannels()
		{
			DeviceRxChannels.RefreshChannels();
		}

		/// <summary>
		/// HasValidChannels is cleared before the channel sets, so listeners see invalid before the
		/// contents go.
		/// </summary>
		protected override void InvalidateAllChannels()
		{
			HasValidChannels = false;
			DeviceTxChannels.ClearChannels();
			DeviceRxChannels.ClearChannels();
		}

		protected override void TxChannelMarkStale(uint index)
		{
			DeviceTxChannels.MarkChannelAsStale(index);
		}

		protected override void RxChannelMarkStale(uint index)
		{
			DeviceRxChannels.MarkChannelAsStale(index);
		}

		/// <summary>
		/// The request result goes to HandleQueryCapabilitiesResultAsync.
		/// </summary>
		protected override void QueryCapabilities()
		{
			QueryCapabilitiesRequest request = new QueryCapabilitiesRequest
			{
				Callback = HandleQueryCapabilitiesResultAsync
			};
			Devices.EnqueueRequestWork(() => QueryCapabilities(request), GetResourceId());
		}

		/// <summary>
		/// A failed capabilities query is not resubmitted; after the same minimum delay the whole
		/// connection is reopened.
		/// </summary>
		private async void HandleQueryCapabilitiesResultAsync(QueryCapabilitiesRequest request)
		{
			if (request.WasSuccessful || request.Result == Result.AlreadyExists)
			{
				return;
			}
			if (request.Age < ResubmitDelayMs)
			{
				await Task.Delay(ResubmitDelayMs - (int)request.Age).ConfigureAwait(false);
			}
			// The request text is passed as the caller name, so it appears in the reopen trace.
			RequestReopenRemote(null, string.Format("{0}: {1}", "HandleQueryCapabilitiesResultAsync", request));
		}

		/// <summary>
		/// Wraps the component id in a ValueRequest and queues the base overload that takes the
		/// request.
		/// </summary>
		protected override void UpdateStaleComponent(DeviceComponentId componentId)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("UpdateStaleComponent {0}: {1}", DebugName, componentId), Array.Empty<object>());
			Devices.EnqueueRequestWork(() => UpdateStaleComponent(new ValueRequest<DeviceComponentId>(componentId)), GetResourceId());
		}

		public void RequestPing(PingRequest pingRequest)
		{
			Devices.EnqueueRequestWork(() => Ping(pingRequest), GetResourceId());
		}

		/// <summary>
		/// Queues the submit callback under this device's id; when resubmitOnTimeout is true,
		/// CheckImage can later re-queue the same request under a zero resource id.
		/// </summary>
		internal void DisconnectPath<TRequest>(TRequest request, Action<TRequest> submitRequestCallback, bool resubmitOnTimeout = true)
			where TRequest : Request
		{
			PriroraAssert.Assert(request != null, "request != null");
			PriroraAssert.Assert(submitRequestCallback != null, "submitRequestCallback != null");
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0}: {1}", "EnqueueRequestWork", request), Array.Empty<object>());
			if (resubmitOnTimeout)
			{
				// Stored on the request, so CheckImage finds it after the timeout has cancelled
				// it.
				request.ReSubmissionCallback = () => Devices.ResubmitRequestWork(() => submitRequestCallback(request), IntPtr.Zero);
			}
			Devices.EnqueueRequestWork(() => submitRequestCallback(request), GetResourceId());
		}

		/// <summary>
		/// Returns true if any pending request timed out, with the number cancelled in
		/// cancelledCount.
		/// </summary>
		internal bool CheckImage(out uint cancelledCount)
		{
			bool result = false;
			cancelledCount = 0u;
			// Ping requests time out after 1000 and others after 10000: a ping aged 1500 is
			// cancelled, while any other request of that age is kept.
			IEnumerable<Request> timedOutRequests = from r in AllRequests
				where r.Age > (uint)((r is PingRequest) ? 1000 : 10000)
				select r;
			foreach (Request request in timedOutRequests)
			{
				result = true;
				TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("RefreshTimedOutRequests {0}: cancelling {1}", DebugName, request), Array.Empty<object>());
				// Cancellation is queued, not performed inline.
				Devices.EnqueueCancelWork(() => CancelRequest(request, true));
				cancelledCount += 1u;
				// Requests without a resubmission callback are only cancelled.
				Action reSubmissionCallback = request.ReSubmissionCallback;
				if (reSubmissionCallback != null)
				{
					TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("RefreshTimedOutRequests {0}: re-submitting {1}", DebugName, request), Array.Empty<object>());
					reSubmissionCallback();
				}
			}
			return result;
		}

		/// <summary>
		/// Does nothing when there is no sample-rate handler. The trace reads the new rate before
		/// InvalidateStatus is called, and then the device is reopened.
		/// </summary>
		internal void SearchClient(uint previousRate)
		{
			DeviceSampleRateHandler deviceSampleRateHandler = SampleRateHandler;
			if (deviceSampleRateHandler == null)
			{
				return;
			}
			TraceDeviceEvent(TraceEventType.Information, 0, string.Format("Reopening Dante RoutingDevice for \"{0}\" because its sample rate has changed from {1} to {2}.", DebugName, previousRate, deviceSampleRateHandler.LatestStatus.CurrentRate), Array.Empty<object>());
			deviceSampleRateHandler.InvalidateStatus();
			RequestReopenRemote(null, "HandleSampleRateChanged");
		}

		/// <summary>
		/// Same pattern as SearchClient for clocking status: trace old and new descriptions,
		/// invalidate the handler's status, then reopen.
		/// </summary>
		internal void ReplaceOutline(ClockingStatus previousStatus)
		{
			DeviceClockingStatusHandler deviceClockingStatusHandler = ClockingStatusHandler;
			if (deviceClockingStatusHandler == null)
			{
				return;
			}
			TraceDeviceEvent(TraceEventType.Information, 0, "Reopening Dante RoutingDevice for \"{0}\" because its clocking status has changed.", new object[]
			{
				DebugName
			});
			TraceDeviceEvent(TraceEventType.Verbose, 0, "Reopening Dante RoutingDevice for \"{0}\" because its clocking status has changed from {1} to {2}.", new object[]
			{
				DebugName,
				previousStatus.Description(),
				deviceClockingStatusHandler.LatestStatus.Description()
			});
			deviceClockingStatusHandler.InvalidateStatus();
			RequestReopenRemote(null, "HandleClockingStatusChanged");
		}

		public event EventHandler<RoutingDeviceStateChangeEventArgs> StateChanged;

		private void OnStateChanged(RoutingDeviceStateChangeEventArgs e)
		{
			StateChanged?.Invoke(this, e);
		}

		public event EventHandler CanCommunicateChanged;

		private void OnCanCommunicateChanged()
		{
			CanCommunicateChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler<RenameEventArgs> NameChanged;

		private void OnNameChanged(RenameEventArgs e)
		{
			NameChanged?.Invoke(this, e);
		}

		public event EventHandler HasValidChannelsChanged;

		private void OnHasValidChannelsChanged()
		{
			HasValidChannelsChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A device that is not open prints as a fixed marker instead of its names.
		/// </summary>
		public override string ToString()
		{
			if (!IsOpen)
			{
				return "CLOSED DEVICE";
			}
			return Names.ToString();
		}

		private void HandleRxChannelsObtainedChanged(object sender, EventArgs e)
		{
			UpdateHasValidChannels();
		}

		private void HandleTxChannelsObtainedChanged(object sender, EventArgs e)
		{
			UpdateHasValidChannels();
		}

		/// <summary>
		/// Unhooks from the shared timer and the channel events, clears subscribers, disposes the
		/// status handlers and leaves the registry. The finally block runs base disposal even if
		/// this cleanup throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					DeviceRxChannels.HasObtainedChannelsChanged -= HandleRxChannelsObtainedChanged;
					DeviceTxChannels.HasObtainedChannelsChanged -= HandleTxChannelsObtainedChanged;
					// The static timer would otherwise keep calling into a disposed instance.
					deviceStateRefreshTimer.Elapsed -= DeviceStateRefreshTimerElapsedHandler;
					NameChanged = null;
					StateChanged = null;
					CanCommunicateChanged = null;
					HasValidChannelsChanged = null;
					DisposableExtensions.DisposeAll(DeviceStatusHandlers);
					DeviceStatusHandlers.Clear();
					lock (allRoutingDevices)
					{
						allRoutingDevices.Remove(this);
					}
				}
			}
			finally
			{
				// Runs whether disposing is true or false.
				base.Dispose(disposing);
			}
		}

		private void SubscriptionBatchTimerElapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				SendSubscriptionBatch();
			}
			catch (Exception ex)
			{
				TraceDeviceEvent(TraceEventType.Error, 0, string.Format("{0} failed with {1}", "SubscriptionBatchTimerElapsed", ex), Array.Empty<object>());
			}
		}

		/// <summary>
		/// Null channels are ignored. A full Dante batch is sent before the new entry is added, and
		/// the timer restart delays the next send.
		/// </summary>
		public void SetSubscription(RxChannel rxChannel, DanteSubscription subscription)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0} : SetSubscription {1} <- {2}", DebugName, rxChannel, subscription), Array.Empty<object>());
			if (rxChannel == null)
			{
				return;
			}
			lock (subscriptionBatch)
			{
				// The check happens before adding, so the batch that is sent holds exactly 128
				// Dante entries plus any pending AES67 entries.
				if (subscriptionBatch.DanteSubscriptions.Count >= MaxSubscriptionBatchSize)
				{
					SendSubscriptionBatch();
				}
				subscriptionBatch.Add(rxChannel, subscription);
			}
			// Setting Interval on a running System.Timers.Timer restarts its countdown, which
			// pushes the send 200 ms past this call.
			subscriptionBatchTimer.Start();
			subscriptionBatchTimer.Interval = 200.0;
		}

		public void SetSubscription(RxChannel rxChannel, Aes67Subscription aes67Subscription)
		{
			TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("{0} : SetSubscription {1} <- {2}", DebugName, rxChannel, aes67Subscription), Array.Empty<object>());
			if (rxChannel == null)
			{
				return;
			}
			lock (subscriptionBatch)
			{
				if (subscriptionBatch.Aes67Subscriptions.Count >= MaxSubscriptionBatchSize)
				{
					SendSubscriptionBatch();
				}
				subscriptionBatch.Add(rxChannel, aes67Subscription);
			}
			subscriptionBatchTimer.Start();
			subscriptionBatchTimer.Interval = 200.0;
		}

		/// <summary>
		/// Takes both pending dictionaries under the batch lock, clears the batch, and submits the
		/// work. Dante subscriptions go out as one batch request; AES67 subscriptions get one
		/// request per channel. Both use DisconnectPath, so timed-out requests are resubmitted.
		/// </summary>
		private void SendSubscriptionBatch()
		{
			lock (subscriptionBatch)
			{
				Dictionary<RxChannel, DanteSubscription> dictionary = null;
				Dictionary<RxChannel, Aes67Subscription> dictionary2 = null;
				if (subscriptionBatch.AnyDanteSubscriptions())
				{
					dictionary = subscriptionBatch.DanteSubscriptions;
					TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("'{0}' : {1} Dante subscription(s) in batch", DebugName, dictionary.Count), Array.Empty<object>());
				}
				if (subscriptionBatch.AnyAes67Subscriptions())
				{
					dictionary2 = subscriptionBatch.Aes67Subscriptions;
					TraceDeviceEvent(TraceEventType.Verbose, 0, string.Format("'{0}' : {1} AES67 subscription(s) in batch", DebugName, dictionary2.Count), Array.Empty<object>());
				}
				// Cleared before any request is submitted, so additions made after this send start
				// a new batch.
				subscriptionBatch.Clear();
				if (dictionary != null)
				{
					BatchDanteSubscriptionRequest batchRequest = new BatchDanteSubscriptionRequest(dictionary)
					{
						Callback = delegate(BatchDanteSubscriptionRequest request)
						{
							if (!request.WasSuccessful)
							{
								traceSource.TraceEvent(TraceEventType.Error, "Failed to make batch Dante subscriptions: {0}", new object[] { request });
							}
						}
					};
					// Failures are only traced by the callback; retry on timeout comes from
					// DisconnectPath.
					DisconnectPath(batchRequest, BatchDanteSubscribe);
				}
				if (dictionary2 != null)
				{
					// Each AES67 subscription is a separate request with its own timeout and
					// resubmission.
					foreach (KeyValuePair<RxChannel, Aes67Subscription> current in dictionary2)
					{
						Aes67SubscriptionRequest aes67SubscriptionRequest = new Aes67SubscriptionRequest(current.Key, current.Value)
						{
							Callback = delegate(Aes67SubscriptionRequest request)
							{
								if (!request.WasSuccessful)
								{
									traceSource.TraceEvent(TraceEventType.Error, "Failed to make AES subscription: {0}", new object[] { request });
								}
							}
						};
						DisconnectPath(aes67SubscriptionRequest, AesSubscribe);
					}
				}
			}
		}

		protected override void TraceEvent(Enum level, int id, string message)
		{
			TraceDeviceEvent((TraceEventType)level, id, message, Array.Empty<object>());
		}

		/// <summary>
		/// A device whose DebugName contains the verbose filter is traced at Verbose whatever the
		/// switch says; all others are traced only if the switch allows the event type.
		/// </summary>
		private void TraceDeviceEvent(TraceEventType eventType, int id, string format, params object[] args)
		{
			string verboseTraceFilter = GetVerboseTraceFilter();
			// An empty DebugName or empty filter skips the forced-verbose path.
			if (!string.IsNullOrEmpty(DebugName) && !string.IsNullOrEmpty(verboseTraceFilter) && DebugName.Contains(verboseTraceFilter))
			{
				lock (traceLock)
				{
					SourceLevels level = traceSource.Switch.Level;
					traceSource.Switch.Level = SourceLevels.Verbose;
					traceSource.TraceEvent(eventType, id, format, args);
					traceSource.Switch.Level = level;
					return;
				}
			}
			// The level check and the trace happen under the same lock as the forced path, so they
			// never see the temporarily raised level.
			lock (traceLock)
			{
				if (!traceSource.Switch.ShouldTrace(eventType))
				{
					return;
				}
				traceSource.TraceEvent(eventType, id, format, args);
			}
		}

		/// <summary>
		/// Passes this device and the ping outcome to the browser.
		/// </summary>
		private void HandlePingResult(PingRequest pingRequest)
		{
			DanteAPI.Browser.ReportDevicePingResult(this, pingRequest.WasSuccessful);
		}
	}
}
