/*
 * Decibel trim-gain parameter that delegates reads, host writes, propagation checks and dependency
 * detection to the SlavedToPriroraConMonDeviceComponentExtensions singleton through its ConMon
 * value manager. It also carries DefaultNullOffset, fixed at construction and 0 unless given. That
 * offset is handed to FloatCompensatingTrimGainParameter along with the decibel range when the
 * network parameter is built.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	[ParameterType(typeof(GainParameter))]
	public sealed class CompensatingTrimGainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
	{
		public CompensatingTrimGainDeviceParameter(
			ParameterContext context,
			DecibelRange range,
			float? initialValue = null,
			float defaultNullOffset = 0)
			: base(context, range, initialValue)
		{
			DefaultNullOffset = defaultNullOffset;
		}

		/// <summary>
		/// The setter is private and assigned only in the constructor, so BuildNetParameter always
		/// sees the constructor value.
		/// </summary>
		public float DefaultNullOffset { get; private set; }

		public override void BuildNetParameter()
		{
			NetParameter = new FloatCompensatingTrimGainParameter(
				name: Name,
				parameterSetsValue: this,
				decibelRange: Range,
				defaultNullOffset: DefaultNullOffset);
		}

		protected override bool AreConsideredEqual(float first, float second)
		{
			// Uses DecibelUtils.GainsAreConsideredEqual rather than float == when deciding whether
			// the gain changed.
			return DecibelUtils.GainsAreConsideredEqual(first, second);
		}

		public override bool GetCurrentNativeValue(out float nativeValue)
		{
			// The manager comes from the explicit interface property and is null until assigned;
			// the extensions call receives it unchanged.
			return SlavedToPriroraConMonDeviceComponentExtensions
				.Instance
				.GetCurrentNativeValue((this as ISupportsConMonValueManager)?.ConMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(float formattedValue)
		{
			// A failed formatted-to-native conversion returns false before the host is touched.
			if (!ConvertFormattedValueToNativeValue(formattedValue, out var nativeValue)) return false;

			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(
				this, (this as ISupportsConMonValueManager)?.ConMonValueManager, nativeValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
		{
			// The extensions check can only reject; when it passes, the base class still applies
			// its own rule.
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
