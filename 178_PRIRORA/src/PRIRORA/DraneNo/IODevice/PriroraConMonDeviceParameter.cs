/*
 * Ties a list of DeviceParameter objects to one ConMon component: it forwards received device
 * states to them and keeps their enabled and read-only state in step with the component's validity
 * and online status. The constructor copies the list, sets initial states, subscribes to read-only
 * changes, and registers itself as value manager with parameters that support one. A received
 * state is kept only if every parameter accepts it; otherwise a sync is attempted and the state is
 * reported as rejected. A parameter turning read-only drops any pending request, and disposal
 * unsubscribes and empties the list.
 */
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Device;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

using System.Diagnostics;

using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership;
using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;



namespace PRIRORA.DraneNo.IODevice
{
	public class PriroraConMonDeviceParameter : PriroraConMonDeviceComponent, IConMonValueManager
	{
		#region  Construction

		/// <summary>
		/// The list is copied with ToList, so later changes to the caller's sequence are not seen.
		/// </summary>
		public PriroraConMonDeviceParameter(ComponentId id, IEnumerable<DeviceParameter> deviceParameters, VersionedActionHistory versionedActionHistory)
			: base(id, versionedActionHistory)
		{
			PriroraAssert.Assert(id != null);
			PriroraAssert.Assert(deviceParameters != null);
			PriroraAssert.Assert(versionedActionHistory != null);

			this.parameters = deviceParameters.ToList();
			PriroraAssert.Assert(PriroraAssert.ForAll(deviceParameters, p => p != null));

			// States are set before the IsReadOnlyChanged subscription, so a change raised by this
			// first update does not reach HandleParameterIsReadOnlyChanged.
			UpdateParameterStates();

			foreach (var parameter in this.parameters)
				parameter.IsReadOnlyChanged += this.HandleParameterIsReadOnlyChanged;

			// iff this parameter is an ISupportsConMonValueManager implementation we set its ConMonValueManager property to this object so it can communicate with us in the future
			foreach (var supportsConMonValueManager in this.parameters.OfType<ISupportsConMonValueManager>())
				supportsConMonValueManager.ConMonValueManager = this;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets an object that provides the ownership for the local host.
		/// </summary>
		protected override Owner LocalHostAsOwner
		{
			get { return LocalHostOwnership.Instance.BuildOwner(); }
		}

		#endregion

		#region Overrides

		protected override void HandleIntegrated()
		{
			base.HandleIntegrated();
			UpdateParameterStates();
		}

		private void UpdateParameterStates()
		{
			// Enabled when contractually valid, or when offline with offline changes allowed; for
			// example, offline, invalid and allowing offline changes gives enabled, while online
			// and invalid gives disabled and read-only before ownership.
			bool isEnabled = IsContractuallyValid || ((!IsOnline) && AllowsOfflineChanges);
			bool isReadOnlyBeforeOwned = !isEnabled;

			foreach (DeviceParameter parameter in this.parameters)
			{
				parameter.IsEnabled = isEnabled;
				parameter.UpdateReadOnly(this, isReadOnlyBeforeOwned);
			}
		}

		protected override bool HandleLastReceivedStateChanged(object lastReceivedState, bool isStateFromBulkStatus)
		{
			trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: {1} (Value = {2}).", "HandleLastReceivedStateChanged", this, lastReceivedState);
			trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: Checking against {1} DeviceParameter(s).", "HandleLastReceivedStateChanged", this.parameters.Count);

			// Stops at the first parameter that rejects the value; parameters before it have
			// already processed the value and those after it never see it. With an empty list the
			// state is accepted.
			foreach (var parameter in this.parameters)
			{
				if (!parameter.ProcessNativeValue(lastReceivedState, isStateFromBulkStatus))
				{
					bool didSync = SynchroniseState();

					trace.TraceEvent(TraceEventType.Information, 0, "Received state of {0} for {1} has been rejected by {2}; sync {3} been attempted.",
						                 lastReceivedState, this, parameter, didSync ? "has" : "has not");

					return false;
				}
			}

			trace.TraceEvent(TraceEventType.Verbose, 0, "{0}: New value accepted by DeviceParameter(s).", "HandleLastReceivedStateChanged");

			// if there is a pending change request, let's synchronise it to the received state
			if (this.LastRequestedState != null)
				SynchroniseRequestedStateToReceivedState();

			return true;
		}

		/// <summary>
		/// Both states are typed object, so != compares references: the error branch is taken when
		/// a request is pending and is not the same object as the received state, even if the
		/// values are equal.
		/// </summary>
		protected override void HandleReceivedResultCode(ResultCode resultCode, object receivedState)
		{
			var message = string.Format("{0} received {1} with \"{2}\"", this, resultCode, (receivedState ?? "null"));

			object requestState = LastRequestedState;
			if (requestState != null && requestState != receivedState)
				trace.TraceEvent(TraceEventType.Error, 0, "{0} ({1}).", message, "last requested state " + (requestState != null ? requestState : null));
			else
				trace.TraceEvent(TraceEventType.Warning, 0, message);
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Active means composed, online and contractually valid together; called from the validity
		/// and online change handlers.
		/// </summary>
		void UpdateIsActive()
		{
			bool origIsActive = isActive;
			// Parameter states are recomputed when the combined active flag changes or while it is
			// false, since offline validity changes still affect the enabled state.
			isActive = (CompositionContext != null) && IsOnline && IsContractuallyValid;
			if (origIsActive != isActive || !isActive)
				UpdateParameterStates();
		}

		protected override void HandleIsContractuallyValidChanged()
		{
			base.HandleIsContractuallyValidChanged();
			UpdateIsActive();
		}

		protected override void HandleIsOnlineChanged()
		{
			base.HandleIsOnlineChanged();
			UpdateIsActive();
		}

		#endregion Event Handling

		#region internal members

		/// <summary>
		/// Locks on the list itself while unsubscribing and clearing; afterwards received states
		/// reach no parameter.
		/// </summary>
		void DetachParameters()
		{
			lock (this.parameters)
			{
				foreach (var p in this.parameters)
					p.IsReadOnlyChanged -= this.HandleParameterIsReadOnlyChanged;

				this.parameters.Clear();
			}
		}

		/// <summary>
		/// Only a change to read-only matters; a parameter becoming writable leaves any pending
		/// request in place.
		/// </summary>
		private void HandleParameterIsReadOnlyChanged(object sender, EventArgs e)
		{
			var deviceParameter = (DeviceParameter)sender;
			if (!deviceParameter.IsReadOnly)
				return;

			// Clear any pending change request.
			DropRequestedState();
		}

		public override string ToString()
		{
			return "PRIRORA ConMon I/O device component [" + this.Id + "] @ " + CompositionContext;
		}

		#endregion

		/// <summary>
		/// The finally block makes sure base disposal runs even if detaching the parameters throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
					DetachParameters();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Implementation of IConMonValueManager

		/// <summary>
		/// Every received value is accepted here; filtering happens in each parameter's
		/// ProcessNativeValue.
		/// </summary>
		bool IConMonValueManager.ShouldApplyReceivedState(object value)
		{
			return true;
		}

		int? IConMonValueManager.LastRequestThreadId { get { return base.LastRequestThreadId; } }

		int? IConMonValueManager.ReceivedStateDependencyThreadId { get { return base.ReceivedStateDependencyThreadId; } }

		bool IConMonValueManager.GetLastReceivedState<T>(out T lastReceivedState)
		{
			return GetLastReceivedState(out lastReceivedState);
		}

		bool IConMonValueManager.RequestSetState(object state, bool ownershipScope, bool shouldRevokeOwnerOnReceivedStateChange)
		{
			return RequestSetState(state, ownershipScope, shouldRevokeOwnerOnReceivedStateChange);
		}
		#endregion

		#region Member Variables

		static readonly TraceSource trace = new SeverityTraceSource("DraneNo.IODevice.PriroraConMonDeviceParameter", SourceLevels.Warning);

		/// <summary>
		/// Also serves as the lock object in DetachParameters.
		/// </summary>
		readonly List<DeviceParameter> parameters;
		/// <summary>
		/// Previous active state, kept so UpdateIsActive can tell whether the combined flag
		/// changed.
		/// </summary>
		bool isActive;

		#endregion
	}
}
