/*
 * Keeps a UI-bound list of remote device view models, one per host ID, and an optional one-time
 * list of local slot view models read from a fixed chassis address. When imported services are
 * ready, it subscribes to the query service's subscription-state, group-change and deregistration
 * events and to the cache's invalidation event, then fills both lists. Later events add or remove
 * single devices on background tasks. Apart from the clear in Dispose, list changes run inside
 * UpdateUI under _syncObj. The list's CollectionChanged handler hooks each device's online-state
 * event, recomputes CanPurge and raises DevicesCollectionChanged, while deleting or purging
 * offline hosts goes to the domains management service on thread-pool tasks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Locals;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RemotingFramework;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IONet.ViewModels.Remotes
{
	public class RemoteDevicesViewModel : ViewModel
	{
		#region Fields

		/// <summary>
		/// True while at least one listed device reports offline; recomputed by UpdateCanPurge on
		/// every list or online-state change.
		/// </summary>
		private bool _canPurge;
		/// <summary>
		/// Held only so RemoveServiceHandlers can detach the same instance; stays null if the
		/// container had no such service.
		/// </summary>
		private NetQueryServiceCallback _subscribedService;
		/// <summary>
		/// Assigned in ServicesInitialized; AddBuildLocalDevices reads slot domains from it.
		/// </summary>
		private DomainsCache _dataCache;
		/// <summary>
		/// One-shot flag: cleared once local slots have been found, so later subscription changes
		/// do not add them again.
		/// </summary>
		private bool _buildLocalDevices;
		private readonly ReadOnlyObservableCollection<RemoteDeviceViewModel> _devices;
		private readonly ReadOnlyObservableCollection<LocalDeviceViewModel> _staticDevices;
		private readonly ObservableCollection<RemoteDeviceViewModel> _list = new ObservableCollection<RemoteDeviceViewModel>();
		private readonly ObservableCollection<LocalDeviceViewModel> _staticList = new ObservableCollection<LocalDeviceViewModel>();
		/// <summary>
		/// Guards _list; Monitor locks are re-entrant, so GetRemoteDevice can be called while this
		/// lock is already held.
		/// </summary>
		private readonly object _syncObj = new object();
		/// <summary>
		/// Guards _staticList and _buildLocalDevices, separately from the remote list.
		/// </summary>
		private readonly object _syncBuildLocalDevices = new object();

		#endregion

		#region Construction and Destruction

		public RemoteDevicesViewModel(bool buildLocalDevices = false)
		{
			_buildLocalDevices = buildLocalDevices;
			_devices = new ReadOnlyObservableCollection<RemoteDeviceViewModel>(_list);
			_staticDevices = new ReadOnlyObservableCollection<LocalDeviceViewModel>(_staticList);
			// The handler is attached before services are ready, so the first fill already hooks
			// each device's online-state event.
			lock (_syncObj)
				_list.CollectionChanged += OnChanged;

			// ServicesInitialized receives the service container and performs the initial fill.
			Imports.Instance.CallWhenReady(ServicesInitialized);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Service handlers are detached first so no new add or remove work is
					// scheduled during teardown.
					RemoveServiceHandlers();

					lock (_syncObj)
					{
						// Clear raises a Reset with no OldItems, so the per-device online handlers
						// must be detached here by hand.
						foreach (RemoteDeviceViewModel device in _list)
							device.DeviceDomain.IsOnlineChanged -= OnIsOnlineChanged;

						_list.CollectionChanged -= OnChanged;
						_list.Clear();
					}

					_subscribedService = null;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Public Methods

		public RemoteDeviceViewModel[] GetDevicesCopy()
		{
			// Returns a snapshot so callers can enumerate without holding the lock while the UI
			// thread changes the list.
			lock (_syncObj)
				return _list.ToArray();
		}

		public LocalDeviceViewModel[] GetLocalDevicesCopy()
		{
			lock (_syncBuildLocalDevices)
				return _staticList.ToArray();
		}
		#endregion

		#region Public Properties

		public ReadOnlyObservableCollection<RemoteDeviceViewModel> Devices
		{
			get { return _devices; }
		}

		public ReadOnlyObservableCollection<LocalDeviceViewModel> LocalDevices
		{
			get { return _staticDevices; }
		}

		public bool CanPurge
		{
			get { return _canPurge; }
			private set
			{
				// Raises PropertyChanged only on a real change.
				if (_canPurge == value)
					return;

				_canPurge = value;
				OnPropertyChanged("CanPurge");
			}
		}

		#endregion

		#region Event Handlers

		public event EventHandler DevicesCollectionChanged;

		#endregion

		#region Non-Public Methods

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("RemoteDevicesViewModel");

		private void AddBuildLocalDevices()
		{
			lock (_syncBuildLocalDevices)
			{
				if (!_buildLocalDevices)
					return;

				// If the chassis domain is absent, the flag stays set and the next subscription
				// change retries.
				var chassis = _dataCache.GetDomain(new Address("1.18", default(RoutingAssignerArgs.IoStyle))) as SubHost;
				if (chassis == null)
					return;

				var localDevices = new List<LocalDeviceViewModel>();

				// Look up to a max of 48 slots. Only populated slots return a domain.
				for (int i = 1; i <= 48; i++) {
					var slot = _dataCache.GetDomain(new Address("1.18." + i, default(RoutingAssignerArgs.IoStyle))) as Slot;
					if (slot == null)
						continue;

					localDevices.Add(new LocalDeviceViewModel(slot, chassis.Name));
				}

				// With zero populated slots the flag is kept, so a later call can try again once
				// the cache holds them.
				if (localDevices.Count > 0) {
					UpdateUI(() => _staticList.AddRange(localDevices));
					_buildLocalDevices = false;
				}
			}
		}

		/// <summary>
		/// Either service may be missing from the container; both fills still run, and
		/// AddAllDevices does not depend on them.
		/// </summary>
		private void ServicesInitialized(Container args)
		{
			var subscriber = args.Get<NetQueryServiceCallback>();
			if (subscriber != null)
			{
				_subscribedService = subscriber;
				_subscribedService.SubscriptionStateChanged += SubscriberSubscriptionStateChanged;
				_subscribedService.DomainGroupChanged += OnDomainGroupChanged;
				_subscribedService.DomainToBeDeregistered += OnDomainToBeDeregistered;
			}

			var dataCache = args.Get<DomainsCache>();
			if (dataCache != null)
			{
				_dataCache = dataCache;
				_dataCache.Invalidated += OnDataCacheInvalidated;
			}
			
			AddBuildLocalDevices();
			AddAllDevices();
		}
		
		private void RemoveServiceHandlers()
		{
			if (_subscribedService != null)
			{
				_subscribedService.SubscriptionStateChanged -= SubscriberSubscriptionStateChanged;
				_subscribedService.DomainGroupChanged -= OnDomainGroupChanged;
				_subscribedService.DomainToBeDeregistered -= OnDomainToBeDeregistered;
			}
			if (_dataCache != null)
				_dataCache.Invalidated -= OnDataCacheInvalidated;
		}

		private void AddAllDevices()
		{
			// Null host domains are dropped. Devices already in the list are skipped when the list
			// is filled, so calling this twice adds no duplicates.
			var devices = Imports.Instance.GetAllRemoteDeviceHostDomains(trace).WhereNotNull().
				Select(hostDomain => new RemoteDeviceViewModel(hostDomain)).ToArray();
			if (devices.Length == 0)
				return;

			// All new view models become children up front; any that turn out to be duplicates are
			// removed as children afterwards.
			AddChildren(devices.Cast<ViewModel>());

			UpdateUI(() =>
			{
				RemoteDeviceViewModel[] duplicates;
				lock (_syncObj)
				{
					// Checked on the UI thread against the current list, e.g. list holding host A
					// and devices [A', B] gives duplicates [A'], adds B, then removes A' as a
					// child.
					duplicates = devices.Where(device => GetRemoteDevice(device.DeviceDomain.Domain.Address.HostID) != null).ToArray();
					_list.AddRange(devices.Except(duplicates).ToArray());
				}
				foreach (RemoteDeviceViewModel device in duplicates)
					RemoveChild(device);
			});
		}

		private void ClearDevices()
		{
			// Snapshot and clear happen under the lock, while child removal happens outside it.
			UpdateUI(() =>
			{
				RemoteDeviceViewModel[] devices;
				lock (_syncObj)
				{
					devices = _list.ToArray();
					_list.Clear();
				}
				foreach (RemoteDeviceViewModel device in devices)
					RemoveChild(device);
			});
		}

		/// <summary>
		/// Online devices are skipped with a trace, and the result is false if any service call
		/// returns false. For example, two offline devices where one delete fails gives false; an
		/// empty array gives true. An exception also yields false unless the process is set to
		/// terminate on unhandled exceptions.
		/// </summary>
		public Task<bool> DeleteOfflineDevicesAsync(RemoteDeviceViewModel[] remoteDeviceViewModels)
		{
			return Task.Run<bool>(() =>
			{
				ThreadManager.AddAndSetDebugName("RemoteDevicesViewModel.DeleteDevice");
				try
				{
					var allSucess = true;
					foreach (RemoteDeviceViewModel remoteDeviceViewModel in remoteDeviceViewModels)
					{
						DomainViewModel device = remoteDeviceViewModel.DeviceDomain;
						if (device.IsOnline)
						{
							trace.TraceEvent(TraceEventType.Information, 0, 
								"Device {0} is not offline, so not submitting request to delete it.", 
								remoteDeviceViewModel.DeviceDomain);
							continue;
						}
						HostID deviceID = device.Domain.Address.HostID;

						bool result = Imports.Instance.AccessService<IDomainsManagementService, bool>(
							service => service.DeleteOfflineHost(deviceID));

						if (!result)
						{
							allSucess = false;
						}
					}
					return allSucess;
				}
				catch (Exception ex)
				{
					trace.TraceEvent(TraceEventType.Error, 0, 
						"DeleteOfflineDeviceAsync: Exception: {0}", ex);
					if (ProcessUtil.UnhandledExceptionsTerminateProcess)
						throw;
					return false;
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			});
		}

		public Task PurgeOfflineDevicesAsync()
		{
			return Task.Run(() =>
			{
				ThreadManager.AddAndSetDebugName("RemoteDevicesViewModel.PurgeOfflineDevices");
				try
				{
					// CanPurge is read on the worker thread; if no device is offline, no service
					// call is made. Exceptions are only traced.
					if (!CanPurge)
						return;

					Imports.Instance.AccessService<IDomainsManagementService>(service => service.PurgeOfflineHosts());
				}
				catch (Exception ex)
				{
					trace.TraceEvent(TraceEventType.Error, 0, 
					                 "PurgeOfflineDevicesAsync: Exception: {0}", ex);
				}
				finally
				{
					ThreadManager.ClearDebugName();
				}
			});
		}
		
		private void UpdateCanPurge()
		{
			// Runs inside UpdateUI and reads a snapshot, so the value reflects the list after the
			// pending change.
			UpdateUI(() => CanPurge = GetDevicesCopy().Any(
				remoteDeviceViewModel => !remoteDeviceViewModel.DeviceDomain.IsOnline));
		}

		public RemoteDeviceViewModel GetRemoteDevice(HostID hostId)
		{
			// Returns the first device whose domain has this host ID, or null.
			PriroraAssert.Assert(hostId != HostID.Default, "hostId != HostID.Default");
			RemoteDeviceViewModel device;
			lock (_syncObj)
				device = _list.FirstOrDefault(
					remoteDeviceViewModel => remoteDeviceViewModel.DeviceDomain.Domain.Address.HostID == hostId);
			return device;
		}

		private void OnDomainGroupChanged(object sender, IdEventArgs<Address> e)
		{
			Address address = e.Id;
			// Only host-level addresses affect this list; the work then moves off the event
			// thread.
			if (!address.IsHostID)
				return;

			Task.Run(() => HandleDomainGroupChanged(address));
		}

		private void HandleDomainGroupChanged(Address address)
		{
			ThreadManager.AddAndSetDebugName(String.Format("RemoteDevicesViewModel.HandleDomainGroupChanged[{0}]", address));
			try
			{
				HostID hostId = address.HostID;
				// Whether the service still knows the host decides between add and remove.
				var hostDomain = Imports.Instance.GetRemoteDeviceHostDomain(hostId, trace);
				if (hostDomain != null)
					AddDevice(hostDomain);
				else
					RemoveDevice(hostId);
			}
			catch (Exception ex)
			{
				trace.TraceEvent(TraceEventType.Error, 0,
					"HandleDomainGroupChanged: Exception: {0}", ex);
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		private void AddDevice(Host hostDomain)
		{
			PriroraAssert.Assert(hostDomain != null, "hostDomain != null");
			// This early check avoids building a view model for a known host, but another event
			// can still add the same host before the UI callback runs.
			RemoteDeviceViewModel viewModel = GetRemoteDevice(hostDomain.Address.HostID);
			if (viewModel != null)
			{
				trace.TraceEvent(TraceEventType.Warning, 0,
					"Device {0} has already been added.", viewModel);
				return;
			}

			viewModel = new RemoteDeviceViewModel(hostDomain);
			if (!AddChildren(new ViewModel[] { viewModel }))
			{
				trace.TraceEvent(TraceEventType.Error, 0,
					"Failed to add {0} as child.", viewModel);
				return;
			}
			UpdateUI(() =>
			{
				bool added = false;
				lock (_syncObj)
				{
					// Rechecked under the lock; if another add won the race, this view model is
					// removed as a child instead of being listed.
					if (GetRemoteDevice(hostDomain.Address.HostID) == null)
					{
						_list.Add(viewModel);
						added = true;
					}
				}
				if (!added)
					RemoveChild(viewModel);
			});
		}

		private void RemoveDevice(HostID hostId)
		{
			PriroraAssert.Assert(hostId != HostID.Default, "hostId != HostID.Default");
			RemoteDeviceViewModel device = GetRemoteDevice(hostId);
			if (device == null)
				return;

			// The child is detached at once, while the list entry goes later on the UI thread.
			RemoveChild(device);
			UpdateUI(() =>
			{
				lock (_syncObj)
					_list.Remove(device);
			});
		}

		private void OnChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// On a Reset both NewItems and OldItems are null, so only CanPurge and the event (with
			// empty args) are updated.
			IList items = e.NewItems;
			if (items != null)
				foreach (DomainViewModel domain in items.OfType<RemoteDeviceViewModel>().Select(input => input.DeviceDomain)) {
					domain.IsOnlineChanged += OnIsOnlineChanged;
				}

			IList list = e.OldItems;
			if (list != null)
				foreach (DomainViewModel domain in list.OfType<RemoteDeviceViewModel>().Select(input => input.DeviceDomain)) {
					domain.IsOnlineChanged -= OnIsOnlineChanged;
				}

			UpdateCanPurge();
			RaiseDevicesCollectionChanged(items != null ? items.OfType<RemoteDeviceViewModel>().ToList() : null, list != null ? list.OfType<RemoteDeviceViewModel>().ToList() : null);
		}
		
		private void OnIsOnlineChanged(object sender, EventArgs e)
		{
			UpdateCanPurge();
		}
		
		private void OnDataCacheInvalidated(object sender, EventArgs e)
		{
			// The list is emptied here; it is refilled by a later subscription or by group-change
			// events.
			ClearDevices();
		}
		
		private void SubscriberSubscriptionStateChanged(object sender, EventArgs e)
		{
			// Acts only on becoming subscribed; repeats add nothing twice because of the one-shot
			// local flag and the host-ID duplicate check.
			if (((NetQueryServiceCallback)sender).IsSubscribed) {
				AddBuildLocalDevices();
				AddAllDevices();
			}
		}
		
		private void OnDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> e)
		{
			Address address = e.Item;
			if (address.IsHostID)
				RemoveDevice(address.HostID);
		}

		protected virtual void OnDevicesCollectionChanged()
		{
			// Passing no devices makes handlers receive EventArgs.Empty.
			RaiseDevicesCollectionChanged(null, null);
		}

		private void RaiseDevicesCollectionChanged(List<RemoteDeviceViewModel> addedDevices, List<RemoteDeviceViewModel> removedDevices)
		{
			EventHandler handler = DevicesCollectionChanged;
			if (handler == null)
				return;

			// Added and removed devices are merged into one list without marking which is which,
			// e.g. one added and none removed gives a one-item list and device-list event args.
			List<DanteDeviceInformation> devices = (addedDevices ?? Enumerable.Empty<RemoteDeviceViewModel>())
				.Concat(removedDevices ?? Enumerable.Empty<RemoteDeviceViewModel>())
				.Select(viewModel => new DanteDeviceInformation(null, viewModel.DeviceDomain.Name, viewModel.Classification))
				.ToList();
			handler(this, devices.Any() ? new DanteDeviceListValueEventArgs(devices) : EventArgs.Empty);
		}

		#endregion
	}
}
