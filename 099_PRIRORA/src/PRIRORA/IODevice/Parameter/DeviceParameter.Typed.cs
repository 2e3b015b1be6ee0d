using System;
using System.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Parameter
{
	/// <summary>
	/// This class is an adapter between a host's own parameters and our common
	/// parameter object model. This allows specifying the requested value in terms of
	/// the host's type of the parameter.
	/// </summary>
	/// <remarks>
	/// Inherits from <see cref="DeviceParameter"/> to provide interoperability with old
	/// code, that treats all parameters as of <see cref="object"/> type.
	/// </remarks>
	public abstract class DeviceParameter<TNativeValue, TFormattedValue>
		: DeviceParameter
		, INativeStorage<TNativeValue>
		, Parameter<TFormattedValue>.ISetsValue
	{
		#region DeviceParameter<TNativeValue, TFormattedValue> Construction

		#region DeviceParameter<TNativeValue, TFormattedValue> Construction Overridables

		/// <summary>Used by <see cref="ProcessNativeValue(TNativeValue)"/> as final shallow
		/// comparison between an incoming formatted value and currently-set formatted value.</summary>
		protected abstract bool AreConsideredEqual(
			TFormattedValue first, TFormattedValue second
		);

		/// <summary>Converts a formatted value into the host's native representation.</summary>
		public abstract bool ConvertFormattedValueToNativeValue(TFormattedValue formattedValue, out TNativeValue nativeValue);

		/// <summary>Converts a native value from the host into its formatted representation.</summary>
		public abstract bool ConvertNativeValueToFormattedValue(TNativeValue nativeValue, out TFormattedValue formattedValue);

		/// <summary>Reads the current native value from the host.</summary>
		public abstract bool GetCurrentNativeValue(out TNativeValue nativeValue);

		/// <summary>Pushes a formatted value out to the host.</summary>
		protected abstract bool SetValueInHost(TFormattedValue formattedValue);

		#endregion // DeviceParameter<TNativeValue, TFormattedValue> Construction Overridables

		protected internal DeviceParameter(IHostsDeviceParameters host) :
			base(host)
		{
			// The host is required. Derived constructors repeat the check.
			PriroraAssert.Assert(host != null);
		}

		#endregion // DeviceParameter<TNativeValue, TFormattedValue> Construction

		#region Public API

		/// <summary>Indicates whether <see cref="FormattedValue"/> has been explicitly
		/// set. Before that is the case, it holds a <see langword="default(T)"/> value.</summary>
		public bool HasSetFormattedValue { get; private set; }

		#region Value Setting

		TFormattedValue formattedValue;

		/// <summary>FOR INTERNAL USE ONLY.</summary>
		public override object Value { get { return FormattedValue; } }
		/// <summary>Retrieves the currently-set formatted value.</summary>
		/// <seealso cref="RequestSet"/>
		public virtual TFormattedValue FormattedValue
		{
			get { return formattedValue; }
			private set
			{
				formattedValue = value;
				// Every assignment through this setter, including values accepted from the device,
				// marks the value as set. This narrows what PropagateOnlyAlreadySetValue accepts
				// afterwards.
				HasSetFormattedValue = true;
			}
		}

		#region Exchange Confirmed Native and Formatted Values

		/// <summary>Initial formatted value before any actions on the parameter. Used for
		/// <see cref="DeviceParameter.RequestResetValue"/>.</summary>
		public TFormattedValue InitialValue { get; private set; }

		/// <summary>Holds the latest formatted value confirmed via
		/// <see cref="ProcessNativeValue(TNativeValue)"/>. This can be different from the
		/// <see cref="FormattedValue"/>, depending on the implementation of
		/// <see cref="ProcessNativeValue(TNativeValue)"/> and
		/// <see cref="AreConsideredEqual"/>.</summary>
		public TFormattedValue ConfirmedFormattedValue { get; private set; }
		/// <summary>Indicates whether the parameter has seen any incoming values. Aimed at
		/// <see cref="ConfirmedFormattedValue"/>, which is default(TFormattedValue) until
		/// the first incoming value is seen.</summary>
		public bool ReceivedAnyConfirmedValue { get; private set; }
		/// <summary>Returns whether the current <see cref="FormattedValue"/> has been
		/// explicitly set by an external dependency.</summary>
		protected virtual bool IsFormattedValueSetViaDependency { get { return false; } }

		/// <summary>
		/// Intended for use by the .ctor using a <see langword="virtual"/> property to set
		/// values that depend on specific values in a device, which do not
		/// re-initialise if re-read back from the host, for example serial numbers.
		/// </summary>
		/// <returns><c>true</c> if the value was applied.</returns>
		protected bool InitialiseFormattedValue(TFormattedValue value)
		{
			// Once the device has reported a value, it wins over any constructor default, so
			// initialising is refused from then on. This keeps device-specific values, such as
			// serial numbers, from being overwritten.
			if (ReceivedAnyConfirmedValue) { return false; }
			//
			TFormattedValue limited = LimitValue(value);
			// InitialValue keeps the unlimited value. RequestResetValue applies LimitValue to it
			// again at reset time, so a changed limit still applies.
			InitialValue = value;
			// This writes the field, not the property, so HasSetFormattedValue stays false. The
			// propagation policy therefore still lets the first device value through.
			formattedValue = limited;
			//
			RefreshNativeValue();
			return true;
		}

		#endregion // Exchange Confirmed Native and Formatted Values

		/// <summary>
		/// Leaves the host in charge of limiting the value. Use this if the host does not have any indication
		/// whether or not its value has been limited.
		/// </summary>
		protected virtual TFormattedValue LimitValue(TFormattedValue value)
		{
			// The default applies no limit, so the host must clamp the value itself.
			return value;
		}

		/// <summary>Sets a new value to the send back to the hosting device. The approach
		/// depends on host-side protocol.</summary>
		/// <remarks>Returns <c>false</c> when the parameter is blocked.</remarks>
		public virtual bool RequestSet(TFormattedValue value)
		{
			// Public sets always push to the host. Internal callers use the overload with
			// pushOutValue = false to update only locally.
			return requestSetFromFormattedValue(value, true);
		}

		bool requestSetFromFormattedValue(TFormattedValue value, bool pushValue, bool isResetRequest)
		{
			if (RequestsBlocked) { Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} RequestSet({1}): requests blocked", this, value); return false; }
			// Reset requests pass isResetRequest = true, so IsLocallyReadOnly can allow a reset
			// while refusing ordinary sets.
			if (!CanSetValueInHost || IsLocallyReadOnly(isResetRequest)) { Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} RequestSet({1}): parameter is read-only", this, value); return false; }
			//
			this.ApplyFormattedValue(value, pushValue);
			return true;
		}

		bool requestSetFromFormattedValue(TFormattedValue value, bool pushValue)
		{
			return requestSetFromFormattedValue(value, pushValue, false);
		}

		/// <inheritdoc/>
		public override bool RequestResetValue()
		{ return requestSetFromFormattedValue(LimitValue(this.InitialValue), true, true); }

		/// <summary>FOR INTERNAL USE ONLY. Sets the parameter to an explicit value. The value is
		/// passed on to the device via <see cref="SetValueInHost"/>.</summary>
		public override bool RequestSetValue(object value)
		{ return RequestSetValue(value, true); }

		/// <summary>
		/// This is a custom implementation with a pushOutValue flag. Setting
		/// pushOutValue = false will only update the FormattedValue internally without
		/// sending a message to the hardware. When true, SetValueInHost will be called.
		/// </summary>
		public bool RequestSetValue(object value, bool pushOutValue)
		{
			// A null value fails the "is" test, so null is rejected here even when TFormattedValue
			// is a reference type.
			if (!(value is TFormattedValue)) { return false; }
			//
			TFormattedValue castValue = (TFormattedValue)value;
			// Derived parameters can veto restore snapshots here before any blocking or read-only
			// check runs.
			if (!ShouldApplySnapshot(castValue)) { return false; }
			//
			return this.requestSetFromFormattedValue(castValue, pushOutValue);
		}

		///  <summary>Some devices rely on the restore mechanism, which
		///  calls <see cref="RequestSetValue(object, bool)"/> with <see cref="Value"/>
		///  received from the server, to re-configure the device. The restore mechanism and
		///  <see cref="DeviceParameter"/> in general serve no purpose for statuses.</summary>
		protected virtual bool ShouldApplySnapshot(TFormattedValue value)
		{ // intended as override on derived parameters
			// By default every restored snapshot is applied.
			return true;
		}

		/// <inheritdoc/>
		public override bool ProcessNativeValue(object value, bool isValueFromBulkStatus)
		{
			// This covers boxed values of another numeric type, e.g. an int arriving for a ushort
			// parameter. Convert.ChangeType throws rather than returning false when the types are
			// incompatible or the value is out of range.
			if (value is TNativeValue == false)
			{ // very bad for performance, but better than returning false every time
				object nativeConverted = Convert.ChangeType(value, typeof(TNativeValue));
				if (nativeConverted == null) { Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ProcessNativeValue({1}): converted value is null", this, value); return false; }
				//
				return this.ProcessNativeValue((TNativeValue)nativeConverted, isValueFromBulkStatus);
			}
			else { return this.ProcessNativeValue((TNativeValue)value, isValueFromBulkStatus); }
		}

		/// <summary>In read-only mode, re-reads the current native value and passes it to
		/// <see cref="ProcessNativeValue(TNativeValue)"/>; otherwise re-applies the
		/// current <see cref="FormattedValue"/> to the device.</summary>
		protected virtual bool RefreshValue()
		{
			// A read-only parameter cannot push, so refreshing means pulling the device value and
			// running it through the normal confirmation path.
			if (IsReadOnly)
			{
				return GetCurrentNativeValue(out var value) && ProcessNativeValue(value);
			}
			// A writable parameter re-sends its own value, so the device is brought back to what
			// the software holds.
			ApplyFormattedValue(FormattedValue, true);
			return true;
		}

		/// <summary>
		/// Passes value into <see cref="SetValueInHost"/> which should then push it out to
		/// the device.
		/// </summary>
		protected void ApplyFormattedValue(TFormattedValue value, bool pushOutValue = true)
		{
			var limitedValue = LimitValue(value);
			Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ApplyFormattedValue({1}) limited to {2}", this, value, limitedValue);
			// The args carry the limited new value and the previous FormattedValue. The false flag
			// marks the update as locally requested, not received from the device.
			var oldValueEventArgs = new ParameterValueUpdatedPreviewEventArgs<TFormattedValue>(limitedValue, FormattedValue, false)
			{ WillPushOutToDevice = pushOutValue };
			//
			OnPreviewValueUpdated(oldValueEventArgs);
			//
			FormattedValue = limitedValue;
			// FormattedValue is already updated when the push is attempted. A failed
			// SetValueInHost is only traced and does not roll the value back. A
			// PreviewValueUpdated handler can clear WillPushOutToDevice to suppress the push.
			if (oldValueEventArgs.WillPushOutToDevice && !SetValueInHost(limitedValue))
			{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ApplyFormattedValue({1}) failed to set {2} in host", this, value, limitedValue); }
			//
			RaiseValueUpdated(oldValueEventArgs);
		}

		#region Internal Native Value Handling

		/// <summary>Native entry to <see cref="ProcessNativeValue(TNativeValue, bool)"/>.</summary>
		public bool ProcessNativeValue(TNativeValue nativeValue)
		{ return this.ProcessNativeValue(nativeValue, false); }

		/// <summary>Tries to initialise the parameter with a value received from the device.</summary>
		public virtual bool ProcessNativeValue(
			TNativeValue nativeValue, bool isValueFromBulkStatus
		)
		{
			// UNIT CONVERSION from native to formatted
			if (!ConvertNativeValueToFormattedValue(nativeValue, out var translatedValue))
			{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ProcessNativeValue({1}): failed to convert", this, nativeValue); return false; }
			// CONFIRM RECEIVED VALUE
			if (!ReceivedAnyConfirmedValue || !AreConsideredEqual(translatedValue, ConfirmedFormattedValue))
			{
				// The first incoming value is always confirmed, because ConfirmedFormattedValue is
				// only default(TFormattedValue) before it.
				ReceivedAnyConfirmedValue = true;
				ConfirmedFormattedValue = translatedValue;
				OnConfirmedValueUpdated();
			}
			// This compares against FormattedValue, not ConfirmedFormattedValue. The confirmed
			// value above is recorded even when the value is later refused by policy, so the two
			// can diverge.
			if (AreConsideredEqual(translatedValue, FormattedValue))
			{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ProcessNativeValue({1}): no change", this, nativeValue); return true; }
			// if this parameter is read-only, we need to accept incoming values
			// even if they dont match the set formatted value.
			//
			if (!IsReadOnly && !ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus))
			{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ProcessNativeValue({1}): shouldn't propagate", this, nativeValue); return false; }
			// The one-update suspension is consumed only after the policy check passed. A rejected
			// or "no change" update leaves it pending for the next update.
			StateOwnershipIsSuspendedForOneUpdate = false;
			var oldValueEventArgs = new ParameterValueUpdatedPreviewEventArgs<TFormattedValue>(
				translatedValue, FormattedValue, true
			);
			OnPreviewValueUpdated(oldValueEventArgs);
			FormattedValue = translatedValue;
			//
			RaiseValueUpdated(oldValueEventArgs);
			Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ProcessNativeValue({1}): accepted native value", this, nativeValue);
			return true;
		}
		
		/// <summary>Imagine a user reads a device over USB, notices a parameter value, then writes the software to a DIP position. Then
		/// he reads a status as confirmation from the device, the software receives the DIP-supplied value from the broadcast status
		/// and needs to decide on whether to accept the received value or to rely on the DIP-supplied value.
		/// </summary>
		protected virtual bool ShouldPropagateReceivedNativeValue(TNativeValue nativeValue, bool isValueFromBulkStatus)
		{
			switch (this.PropagationPolicy)
			{
				case PropagationPolicy.PropagateOnlyAlreadySetValue:
					// Under this policy a device value that differs from the set value is
					// rejected. The exceptions are: nothing was set yet, the value came from a
					// dependency, or ownership is suspended for one update.
					if (HasSetFormattedValue == false)
					{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ShouldPropagateReceivedNativeValue({1}): propagating value in spite of policy {2} because no formatted value has been set.", this, nativeValue, PropagationPolicy.PropagateOnlyAlreadySetValue); }
					else if (IsFormattedValueSetViaDependency)
					{ Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} ShouldPropagateReceivedNativeValue({1}): propagating value in spite of policy {2} because previous value set via dependency.", this, nativeValue, PropagationPolicy.PropagateOnlyAlreadySetValue); }
					else if (StateOwnershipIsSuspendedForOneUpdate)
					{ Trace.TraceEvent(TraceEventType.Information, 0, "{0} ShouldPropagateReceivedNativeValue({1}): propagating value because policy {2} is suspended for one update.", this, nativeValue, PropagationPolicy.PropagateOnlyAlreadySetValue); }
					else
					{
						Trace.TraceEvent(TraceEventType.Information, 0, "{0} ShouldPropagateReceivedNativeValue({1}): value not as requested", this, nativeValue);
						return false;
					}
					return true;

				case PropagationPolicy.PropagateAlways: return true;
				// Any policy value without a case throws, so adding a policy requires handling it
				// here.
				default: throw new ArgumentOutOfRangeException();
			}	
		}

		/// <summary>Pushes the current <see cref="FormattedValue"/> to the host. Returns
		/// <see langword="false"/> if using the parameter in read-only mode.</summary>
		public override bool RefreshNativeValue()
		{ return IsReadOnly ? false : SetValueInHost(this.FormattedValue); }

		/// <inheritdoc/>
		public override bool CheckDataIntegrity()
		{
			// Integrity compares the device value with FormattedValue, not with
			// ConfirmedFormattedValue. It reports false when reading or converting fails.
			if (!GetCurrentNativeValue(out var nativeValue)) { return false; }
			if (!ConvertNativeValueToFormattedValue(nativeValue, out var translatedValue)) { return false; }
			return AreConsideredEqual(translatedValue, FormattedValue);
		}

		#endregion // Internal Native Value Handling

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			// Handlers are dropped before base disposal so subscribers are not kept alive. The
			// finally block ensures base disposal runs even if clearing throws.
			try { if (disposing) { PreviewValueUpdated = null; ValueUpdated = null; } }
			finally { base.Dispose(disposing); }
		}

		#region Formatted Value Event Handling

		/// <summary>Occurs before the parameter has updated its formatted value.</summary>
		public event EventHandler<ParameterValueUpdatedPreviewEventArgs<TFormattedValue>> PreviewValueUpdated;

		/// <summary>Invokes the PreviewValueUpdated event.</summary>
		protected internal void OnPreviewValueUpdated(ParameterValueUpdatedPreviewEventArgs<TFormattedValue> e)
		{
			Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} OnPreviewValueUpdated: pre-announcing value {1}", this, e.Value);
			// Handlers run before FormattedValue changes. They still see the old value in the
			// property and may change WillPushOutToDevice.
			PreviewValueUpdated?.Invoke(this, e);
		}

		/// <summary>Occurs when the parameter's value changed.</summary>
		public event EventHandler<ParameterValueUpdatedEventArgs<TFormattedValue>> ValueUpdated;

		/// <summary>Announces the updated value via <see cref="DeviceParameter.OnFormattedValueUpdated"/>
		/// and <see cref="ValueUpdated"/>.</summary>
		void RaiseValueUpdated(ParameterValueUpdatedEventArgs<TFormattedValue> e)
		{
			Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} OnValueUpdated: announcing value {1}", this, e.Value);
			// The base notification runs before ValueUpdated subscribers, so base-level state is
			// current when they are called.
			OnFormattedValueUpdated();
			ValueUpdated?.Invoke(this, e);
		}

		#endregion // Formatted Value Event Handling

		#endregion // Public API

		#endregion // DeviceParameter<TNativeValue, TFormattedValue> Public Interface
	}

	/// <summary>Abstraction for a <see cref="DeviceParameter"/> on a device that supports 16-bit
	/// parameter values.</summary>
	public abstract class DeviceParameter<TValue>
		: DeviceParameter<ushort, TValue>
	{
		protected internal DeviceParameter(IHostsDeviceParameters host) :
			base(host)
		{
			// This asserts the same host requirement as the two-type base.
			PriroraAssert.Assert(host != null);
		}
	}
}
