/*
 * Base for one device component, tracking the state last requested locally against the data last
 * received from the device, with the tick count and managed thread of each change. Requests made
 * while offline, or before contract validity is known, can be stored as an offline request, which
 * is pushed once matching data arrives. Outgoing states travel through the
 * XmlFileTablePluginEventArgs given to Integrate, so pushes report false until Integrate has been
 * called. Requested state, received data and the offline flag are read and written under
 * _eventsLock. Subclasses must handle received state changes and can override the integration,
 * validity, online and result-code hooks.
 */
using JetBrains.Annotations;
using WelveZo.Device;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace PRIRORA.WelveZo.Device
{
	public abstract class PriroraConMonDeviceComponent : IDisposable
	{
		protected PriroraConMonDeviceComponent(ComponentId id, VersionedActionHistory versionedActionHistory)
		{
			PriroraAssert.Assert(id != null);
			PriroraAssert.Assert(versionedActionHistory != null);

			Id = id;

			_eventsLock = new object();
			_versionedActionHistory = versionedActionHistory;
			// Components whose parameter uses a stateless stream are not validated by bulk status.
			_validateByBulkStatusOnConMonLevel = !ParameterIdHelpers.UsesStatelessStream(Id.ParameterId);
			_shouldBypassBuffering = ParameterIdHelpers.ShouldBypassBuffering(Id.ParameterId);
		}

		#region Tracing

		/// <summary>
		/// Shared by every instance and created at Warning level.
		/// </summary>
		private static readonly TraceSource TraceSource = new SeverityTraceSource(typeof(PriroraConMonDeviceComponent).ToString(), SourceLevels.Warning);

		#endregion

		public readonly ComponentId Id;

		private readonly VersionedActionHistory _versionedActionHistory;

		#region IInterconnectedDeviceComponent Members

		/// <summary>
		/// Set by Integrate and cleared by Dispose; while it is null, IsOnline is false and single
		/// pushes return false.
		/// </summary>
		private XmlFileTablePluginEventArgs _integrationManager;

		public object CompositionContext => _integrationManager;

		protected virtual void HandleIntegrated()
		{
		}

		public virtual VersionedActionHistory VersionedActionHistory
		{
			get
			{
				PriroraAssert.Assert(_versionedActionHistory != null);
				return _versionedActionHistory;
			}
		}

		/// <summary>
		/// Null means validity is not yet known. IsContractuallyValid is false for both null and
		/// false, while IsContractuallyInvalid is true only for an explicit false.
		/// </summary>
		private bool? _isContractuallyValid;

		public bool IsContractuallyValid
		{
			get => _isContractuallyValid == true;
			internal set
			{
				// The first assignment always raises the change hook, even if it sets false; later
				// assignments raise it only when the value flips.
				if (_isContractuallyValid != null && _isContractuallyValid == value)
					return;

				_isContractuallyValid = value;
				HandleIsContractuallyValidChanged();
			}
		}

		public bool IsContractuallyInvalid => _isContractuallyValid == false;

		private readonly bool _validateByBulkStatusOnConMonLevel;
		public bool IsValidatedByBulkStatus => _validateByBulkStatusOnConMonLevel;

		private readonly bool _shouldBypassBuffering;
		public bool ShouldBypassBuffering => _shouldBypassBuffering;

		private int? _receivedStateDependencyThreadId;

		public int? ReceivedStateDependencyThreadId
		{
			get => _receivedStateDependencyThreadId;
			private set => _receivedStateDependencyThreadId = value;
		}

		public virtual void SetReceivedStateDependencyThread(int? receivedStateDependencyThreadId)
		{
			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SetReceivedStateDependencyThread: Dependency ThreadId = {0}", receivedStateDependencyThreadId);
			ReceivedStateDependencyThreadId = receivedStateDependencyThreadId;
		}

		private object _lastRequestedState;

		public object LastRequestedState
		{
			get => _lastRequestedState;
			set
			{
				// Detects a change in either direction. The request time and thread change only
				// when the value changes, so setting state 5 twice keeps the first timestamp;
				// clearing to null clears both.
				if ((_lastRequestedState != null && !_lastRequestedState.Equals(value)) || (value != null && !value.Equals(_lastRequestedState)))
				{
					_lastRequestedState = value;
					if (value == null)
					{
						_lastRequestTime = null;
						_lastRequestThreadId = null;
					}
					else
					{
						_lastRequestTime = EnvironmentEx.TickCount64;
						_lastRequestThreadId = Thread.CurrentThread.ManagedThreadId;
					}
				}
			}
		}

		private ulong? _lastRequestTime;

		public ulong? LastRequestTime => _lastRequestTime;

		private int? _lastRequestThreadId;

		public int? LastRequestThreadId => _lastRequestThreadId;

		private ParameterData _lastReceivedData;

		public ParameterData LastReceivedData
		{
			get => _lastReceivedData;
			set
			{
				// Same stamping rule as LastRequestedState, applied to received data.
				if (!Equals(_lastReceivedData, value) || (value != null && !value.Equals(_lastReceivedData)))
				{
					_lastReceivedData = value;
					if (value == null)
					{
						_lastReceiveTime = null;
						_lastReceiveThreadId = null;
					}
					else
					{
						_lastReceiveTime = EnvironmentEx.TickCount64;
						_lastReceiveThreadId = Thread.CurrentThread.ManagedThreadId;
					}
				}
			}
		}

		private ulong? _lastReceiveTime;

		public ulong? LastReceiveTime => _lastReceiveTime;

		private int? _lastReceiveThreadId;

		public int? LastReceiveThreadId => _lastReceiveThreadId;

		/// <summary>
		/// Validates the last requested state against last received state.
		/// </summary>
		/// <remarks><see cref="IsContractuallyValid"/> and <see cref="IsValidatedByBulkStatus"/> affect the resulting value.</remarks>
		/// <value>
		/// <c>true</c> if the devices component's state is synchronised with respository's last requested state;
		/// otherwise, <c>false</c>.
		/// </value>
		public bool StateIsSynchronised
		{
			get
			{
				lock (_eventsLock)
				{
					return StateIsSynchronisedCore;
				}
			}
		}

		private bool StateIsSynchronisedCore
		{
			get
			{
				// Nothing received means not synchronised; something received with no pending
				// request counts as synchronised; otherwise the request must equal the received
				// State. Callers hold _eventsLock.
				if (LastReceivedData == null)
					return false;

				if (LastRequestedState == null)
					return true;

				return LastRequestedState.Equals(LastReceivedData.State);
			}
		}

		private bool MayPushOutLastRequestedState
		{
			get
			{
				// Contract validity is required. Components not validated by bulk status may then
				// always push, while the others also need to be online and to have received data.
				if (!IsContractuallyValid)
					return false;

				if (!IsValidatedByBulkStatus)
					return true;

				if (!IsOnline)
					return false;

				return LastReceivedData != null;
			}
		}

		/// <summary>
		/// False when no device is integrated.
		/// </summary>
		public bool IsOnline => _integrationManager is { ResolveForm: true, SearchDevice: false };

		public bool AllowsOfflineChanges => _integrationManager is { AllowsOfflineChanges: true };

		private bool _hasOfflineRequestedState;

		public bool HasOfflineRequestedState
		{
			get => _hasOfflineRequestedState;
			private set => _hasOfflineRequestedState = value;
		}

		protected bool DropRequestedState()
		{
			lock (_eventsLock)
			{
				LastRequestedState = null;
				HasOfflineRequestedState = false;
				// Always reports success.
				return true;
			}
		}

		private bool StoreOfflineRequestedState(object state)
		{
			PriroraAssert.Assert(state != null);

			// Fails without storing anything when the device disallows offline changes.
			if (!AllowsOfflineChanges)
				return false;

			lock (_eventsLock)
			{
				LastRequestedState = state;
				HasOfflineRequestedState = true;
				return true;
			}
		}

		internal bool PushOutOfflineRequestedState()
		{
			// Only an actual stored offline request is pushed, and the secure password parameter
			// never is.
			if (!HasOfflineRequestedState)
				return false;

			if (Id.ParameterId == ParameterId.DeviceSecurePassword)
				return false;

			// Returns true once a push was attempted, whatever the push returned, and leaves the
			// offline flag set.
			lock (_eventsLock)
				PushOutLastRequestedState();

			return true;
		}

		protected virtual Owner LocalHostAsOwner => null;

		protected virtual void HandleIsContractuallyValidChanged()
		{
		}

		public bool GetLastReceivedState<T>(out T result)
		{
			object state;
			lock (_eventsLock)
			{
				// Only the read happens under the lock. False is returned for no data, a null
				// state or a state that is not a T, with result set to default.
				state = _lastReceivedData?.State;
			}

			if (state is T value)
			{
				result = value;
				return true;
			}

			result = default(T);

			return false;
		}

		internal void Integrate(XmlFileTablePluginEventArgs deviceCallback)
		{
			// Moves the online-change subscription from the previous device to the new one;
			// passing null just detaches.
			if (_integrationManager != null)
				_integrationManager.previousLog -= OnIntegrationManagerIsOnlineChanged;

			_integrationManager = deviceCallback;

			if (_integrationManager != null)
				_integrationManager.previousLog += OnIntegrationManagerIsOnlineChanged;

			HandleIntegrated();
		}

		private void OnIntegrationManagerIsOnlineChanged(object sender, EventArgs e)
		{
			HandleIsOnlineChanged();
		}

		protected virtual void HandleIsOnlineChanged()
		{
		}

		#endregion

		internal void ProcessReceivedState([NotNull] ParameterData receivedParamData, bool isStateFromBulkStatus)
		{
			PriroraAssert.Assert(receivedParamData != null);

			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: {0} ({1})", Id, receivedParamData);

			lock (_eventsLock)
			{
				// The data is stored before the result code is checked, so even a failed reply
				// becomes LastReceivedData.
				LastReceivedData = receivedParamData;
				if (LastReceivedData.ResultCode != ResultCode.Success)
				{
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: ResultCode = {0}", LastReceivedData.ResultCode);
					// A failure code goes only to the result-code hook, and the state-change
					// handler is skipped.
					HandleReceivedResultCode(LastReceivedData.ResultCode, LastReceivedData.State);
					return;
				}
				else if (HasOfflineRequestedState)
				{
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: HasOfflineRequestedState - {0}", LastRequestedState);
					// If the device already holds the offline request, the flag is cleared and the
					// change is reported normally.
					if (StateIsSynchronisedCore)
					{
						TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: StateIsSynchronisedCore");
						HasOfflineRequestedState = false;
					}
					else if (PushOutOfflineRequestedState())
					{
						TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ProcessReceivedState: Pushed out OfflineRequestedState");
						return;
					}
				}
			}

			// Called outside the lock; its accept or discard result is not used here.
			HandleLastReceivedStateChanged(receivedParamData.State, isStateFromBulkStatus);
		}

		/// <summary>
		/// Handles the reception of the specified <paramref name="lastReceivedState" />.
		/// </summary>
		/// <remarks>
		/// Will be called once <paramref name="lastReceivedState" /> is stored in <see cref="LastReceivedData" />.
		/// </remarks>
		/// <param name="lastReceivedState">The state.</param>
		/// <param name="isStateFromBulkStatus"><c>true</c> if the state is from bulk status; <c>false</c> if from write status.</param>
		/// <returns>
		/// <c>true</c>, if <paramref name="lastReceivedState" /> is acceptable and should be applied.
		/// <c>false</c>, if <paramref name="lastReceivedState" /> should be discarded.
		/// </returns>
		protected abstract bool HandleLastReceivedStateChanged(object lastReceivedState, bool isStateFromBulkStatus);

		protected virtual void HandleReceivedResultCode(ResultCode receivedResultCode, object receivedState)
		{
		}

		public bool RequestSetState(object state, bool checkLastStateTime = false, bool pushOutState = true)
		{
			PriroraAssert.Assert(state != null);

			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: {0} ({1})", Id, state);

			if (!IsOnline)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: !Online");

				// While offline the request can only be stored, so the result is false when the
				// device disallows offline changes.
				return StoreOfflineRequestedState(state);
			}

			if (!IsContractuallyValid)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: !ContractuallyValid");

				// An explicitly invalid contract rejects the request, while unknown validity
				// stores it as an offline request.
				return !IsContractuallyInvalid && StoreOfflineRequestedState(state);
			}

			lock (_eventsLock)
			{
				if (LastRequestedState != null)
				{
					// A repeated request is skipped. With checkLastStateTime, it is skipped only
					// if nothing was received since it was requested; for example, a request at
					// tick 100 and data received at 150 cause the same state to be sent again.
					if (!checkLastStateTime || (LastRequestTime.HasValue && LastReceiveTime.HasValue && LastRequestTime.Value > LastReceiveTime.Value))
						if (LastRequestedState.Equals(state))
						{
							TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState !Different");
							return true;
						}
				}

				LastRequestedState = state;

				// With pushOutState false, the request is only recorded and true is returned.
				if (pushOutState)
				{
					bool result = PushOutLastRequestedState();
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RequestSetState: Pushed ({0})", result);
					return result;
				}
			}

			return true;
		}

		protected bool SynchroniseRequestedStateToReceivedState()
		{
			lock (_eventsLock)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SynchroniseRequestedStateToReceivedState");
				// Nothing is done when already synchronised or when nothing has been received.
				if (StateIsSynchronisedCore || LastReceivedData == null)
				{
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SynchroniseRequestedStateToReceivedState: Nothing to synchronise.");
					return false;
				}

				ParameterData lastReceivedData = LastReceivedData;
				// Cannot be null here: the check above returns early when nothing was
				// received.
				PriroraAssert.Assert(lastReceivedData != null);
				// Adopts the device's value as the request, so that StateIsSynchronisedCore
				// becomes true.
				LastRequestedState = lastReceivedData.State;

				return true;
			}
		}

		public bool SynchroniseState()
		{
			// The lock covers only the check; the push then runs outside it.
			if (StateIsSynchronised)
				return false;
			return PushOutLastRequestedState();
		}

		private bool PushOutLastRequestedState()
		{
			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: {0}", Id);

			if (!CanPushOutState(LastRequestedState))
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: !CanPushOutState");
				return false;
			}

			// False when no device is integrated.
			bool result = _integrationManager?.RemoveVector(this, LastRequestedState) ?? false;
			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "PushOutLastRequestedState: SetState ({0})", result);

			return result;
		}

		public bool PushOutStates([NotNull] IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> statesByComponent)
		{
			// Sends states for several components in one call; the device splits them by
			// ShouldBypassBuffering.
			return _integrationManager.HideServer(statesByComponent);
		}

		public bool CanPushOutState(object state)
		{
			if (state == null)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "CanPushOutState: NullState");
				return false;
			}

			if (!MayPushOutLastRequestedState)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "CanPushOutState: !MayPushOutState");
				return false;
			}

			return true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// Clears both values, which also resets their timestamps and thread ids, and detaches from
		/// the device, unsubscribing from its online event.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// A false argument does nothing.
			if (!disposing)
				return;

			// Setting both values to null also clears their timestamps and thread ids.
			lock (_eventsLock)
			{
				LastReceivedData = null;
				LastRequestedState = null;
			}

			if (_integrationManager != null)
				_integrationManager.previousLog -= OnIntegrationManagerIsOnlineChanged;

			_integrationManager = null;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Guards requested state, received data and the offline-request flag together.
		/// </summary>
		private readonly object _eventsLock;

		#endregion Fields
	}
}
