/*
 * Decibel gain parameter whose reads, host writes, propagation checks and dependency detection all
 * go through the SlavedToPriroraConMonDeviceComponentExtensions singleton. Each of these calls
 * uses the ConMon value manager stored in the explicitly implemented interface property.
 * BuildNetParameter exposes the parameter on the network as a FloatCompensatedGainParameter over
 * the same decibel range.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	[ParameterType(typeof(GainParameter))]
	public sealed class CompensatedGainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
	{
		public CompensatedGainDeviceParameter(
			ParameterContext context,
			DecibelRange range,
			float? initialValue = null)
			: base(context, range, initialValue)
		{
		}

		public override void BuildNetParameter()
		{
			NetParameter = new FloatCompensatedGainParameter(
				name: Name,
				parameterSetsValue: this,
				decibelRange: Range);
		}

		/// <summary>
		/// Equality is delegated to DecibelUtils.GainsAreConsideredEqual instead of float ==, so
		/// deciding whether a gain changed follows the shared decibel rule.
		/// </summary>
		protected override bool AreConsideredEqual(float first, float second)
		{
			return DecibelUtils.GainsAreConsideredEqual(first, second);
		}

		public override bool GetCurrentNativeValue(out float nativeValue)
		{
			// The manager is reached through an interface cast because the property is an explicit
			// implementation; until something assigns it, null is passed on as is.
			return SlavedToPriroraConMonDeviceComponentExtensions
				.Instance
				.GetCurrentNativeValue((this as ISupportsConMonValueManager)?.ConMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(float formattedValue)
		{
			// The formatted gain is converted to native first; if conversion fails, false is
			// returned and the host is never asked.
			if (!ConvertFormattedValueToNativeValue(formattedValue, out var nativeValue)) return false;

			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(
				this, (this as ISupportsConMonValueManager)?.ConMonValueManager, nativeValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
		{
			// The extensions check acts as a veto: only when it agrees does the base class's own
			// rule, including its bulk-status handling, decide.
			var shouldPropagate = SlavedToPriroraConMonDeviceComponentExtensions.Instance
				.ShouldPropagateReceivedNativeValue(nativeValue, this);
			if (!shouldPropagate)
				return false;

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency
		{
			get
			{
				return SlavedToPriroraConMonDeviceComponentExtensions.Instance
					.GetCurrentRequestedValueIsFromDependencyThread(
						(this as ISupportsConMonValueManager)?.ConMonValueManager);
			}
		}

#region Implementation of ISupportsConMonValueManager

		IConMonValueManager ISupportsConMonValueManager.ConMonValueManager { get; set; }

#endregion
	}
}
