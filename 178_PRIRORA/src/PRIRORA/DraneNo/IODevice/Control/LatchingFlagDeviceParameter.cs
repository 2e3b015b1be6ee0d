using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.PriroraVendor;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="DeviceParameter{TNativeValue,TFormattedValue}" /> which latches once a set value is received from
	///   the host, and is cleared on request.
	/// </summary>
	[ParameterTypeAttribute(typeof(BoolParameter))]
	public sealed class LatchingFlagDeviceParameter : BoolDeviceParameter<bool>, ISupportsConMonValueManager
	{
		/// <summary>
		/// Holds whatever the con mon side assigns through the explicit interface; it stays null
		/// until then and is passed as is to the slaved helpers below.
		/// </summary>
		private IConMonValueManager m_conMonValueManager;

		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="LatchingFlagDeviceParameter" /> class.
		/// </summary>
		/// <param name="parameterContext">Information on how to construct the parameter.</param>
		public LatchingFlagDeviceParameter(ParameterContext parameterContext) : base(parameterContext.Host)
		{
			Name = parameterContext.Name;
			// Starts read-only so the control system cannot clear a flag that has not been raised
			// yet.
			UpdateReadOnly(this, true, true);
		}

		#endregion

		#region Methods

		/// <summary>
		///   Builds the net parameter.
		/// </summary>
		public override void BuildNetParameter()
		{
			NetParameter = new BoolParameter(Name, this);
		}

		/// <summary>
		///   Converts a formatted value (as accepted by the control system) to a native value.
		/// </summary>
		/// <param name="formattedValue">The formatted value.</param>
		/// <param name="nativeValue">The native value.</param>
		/// <returns><c>true</c> if the conversion was possible; <c>false</c> otherwise.</returns>
		public override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
		{
			// Sets from the control system are never converted to a native value, so the host
			// value can only change through the clear path in SetValueInHost.
			nativeValue = false;
			return false;
		}

		/// <summary>
		///   Converts a native value to a formatted value (as accepted by the control system).
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <param name="formattedValue">The formatted value.</param>
		/// <returns><c>true</c> if the conversion was possible; <c>false</c> otherwise.</returns>
		public override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		/// <summary>
		///   Processes the native value.
		/// </summary>
		/// <param name="value">The parameter's native value.</param>
		/// <param name="isValueFromBulkStatus">
		///   <c>true</c> if the value originated in a bulk status message; <c>false</c> otherwise.
		/// </param>
		/// <returns>A boolean value indicating whether the value was processed.</returns>
		public override bool ProcessNativeValue(object value, bool isValueFromBulkStatus)
		{
			// Latch rule: once a confirmed true has been seen, later host values are ignored until
			// the flag is cleared.
			if (ReceivedAnyConfirmedValue && FormattedValue)
			{
				return false;
			}

			if (!base.ProcessNativeValue(value, isValueFromBulkStatus))
			{
				return false;
			}

			// Enabling writes only when the flag is set lets the control system clear it; while it
			// stays false there is nothing to clear.
			if (FormattedValue)
			{
				UpdateReadOnly(this, false, true);
			}

			return true;
		}

		/// <summary>
		///   The new con mon manager.
		/// </summary>
		IConMonValueManager ISupportsConMonValueManager.ConMonValueManager
		{
			get
			{
				return m_conMonValueManager;
			}
			set
			{
				m_conMonValueManager = value;
			}
		}

		/// <summary>
		///   Gets the current native value of this instance.
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <returns></returns>
		public override bool GetCurrentNativeValue(out bool nativeValue)
		{
			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(
				((ISupportsConMonValueManager)this).ConMonValueManager,
				out nativeValue
			);
		}

		/// <summary>
		///   Sets the value in host.
		/// </summary>
		/// <param name="formattedValue">if set to <c>true</c> [formatted value].</param>
		/// <returns></returns>
		protected override bool SetValueInHost(bool formattedValue)
		{
			// Clearing makes the flag read-only again and pushes false locally, so the latch can
			// fire again on the next true from the host.
			UpdateReadOnly(this, true, true);
			ProcessNativeValue(false);
			return true;
		}

		/// <summary>
		///   Determines whether [should propagate received native value] [the specified native value].
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <param name="isValueFromBulkStatus">if set to <c>true</c> [is value from bulk status].</param>
		/// <returns>
		///   <c>true</c> if [should propagate received native value] [the specified native value]; otherwise,
		///   <c>false</c>.
		/// </returns>
		protected override bool ShouldPropagateReceivedNativeValue(bool nativeValue, bool isValueFromBulkStatus)
		{
			// The slaved helper may veto propagation first; the base check only runs when the
			// helper allows it.
			if (!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue(nativeValue, this))
			{
				return false;
			}

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		/// <summary>
		///   Gets a value indicating whether the formatted value is being set via a dependency.
		/// </summary>
		/// <value>
		///   <c>true</c> if the formatted value is being set via a dependency; otherwise, <c>false</c>.
		/// </value>
		protected override bool IsFormattedValueSetViaDependency
		{
			get
			{
				// The conditional cast never yields null here, but the manager itself may still be
				// null if none has been assigned.
				return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(
					(this as ISupportsConMonValueManager)?.ConMonValueManager);
			}
		}

		#endregion

		#region Types

		/// <summary>
		///   A factory to construct instances of <see cref="LatchingFlagDeviceParameter" />.
		/// </summary>
		public sealed class Factory : PRIRORA.IODevice.Control.ParameterFactory
		{
			#region Constructors

			/// <summary>
			///   Initialises a new instance of the <see cref="Factory" /> class.
			/// </summary>
			public Factory()
			{
			}

			#endregion

			#region Properties

			#endregion

			#region Methods

			/// <summary>
			///   Builds a parameter of type <see cref="DeviceParameter" />.
			/// </summary>
			/// <param name="context">Information on how to construct the parameter.</param>
			/// <param name="behaviours">Contains an array of parameter behaviours for the parameter.</param>
			/// <returns>A <see cref="DeviceParameter" />.</returns>
			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new LatchingFlagDeviceParameter(context);
			}

			#endregion
		}

		#endregion
	}
}
