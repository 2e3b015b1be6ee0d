/*
 * A gain parameter built on the decibel value base, with the same con-mon value manager plumbing
 * as the enum parameters. Native reads, host writes and propagation checks go through
 * SlavedToPriroraConMonDeviceComponentExtensions.Instance. A host write first converts the
 * formatted dB value to native by subtracting the native offset. The net-level parameter is a
 * FloatGainParameter that carries this parameter's range.
 */
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using System;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Marked with <see cref="ParameterTypeAttribute"/> as being capable of implementing a <see cref="GainParameter"/>
	/// control and metering parameters.
	/// </summary>
	/// <remarks>
	/// Inherits from <see cref="DecibelValueDeviceParameter"/>, which provides conversion features for a gain value
	/// with a <see cref="DecibelRange"/>.  Implements <see cref="ISupportsConMonValueManager"/>.
	/// </remarks>
	[ParameterType(typeof(GainParameter))]
	public sealed class GainDeviceParameter : DecibelValueDeviceParameter, ISupportsConMonValueManager
	{
		IConMonValueManager? conMonValueManager;

		public GainDeviceParameter(ParameterContext context, DecibelRange range,
			float? initialValue = null, float nativeOffset = 0)
			: base(context, range, initialValue, nativeOffset)
		{}

		IConMonValueManager? ISupportsConMonValueManager.ConMonValueManager
		{
			get => conMonValueManager;
			set => conMonValueManager = value;
		}

		public override void BuildNetParameter()
		{
			NetParameter = new FloatGainParameter(Name, this, Range);
		}

		protected override bool AreConsideredEqual(float first, float second)
		{
			// Equality is delegated to DecibelUtils.GainsAreConsideredEqual instead of a plain
			// float comparison.
			return DecibelUtils.GainsAreConsideredEqual(first, second);
		}

		public override bool GetCurrentNativeValue(out float nativeValue)
		{
			// No offset is applied here, so the value read stays in native units.
			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(conMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(float formattedValue)
		{
			// With a nativeOffset of 6, a formatted 0 dB is sent to the host as -6 dB native.
			if(!ConvertFormattedValueToNativeValue(formattedValue, out var nativedB))
			{
				return false;
			}

			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(this, conMonValueManager, nativedB);
		}

		protected override bool ShouldPropagateReceivedNativeValue(float nativeValue, bool isValueFromBulkStatus)
		{
			// The shared filter must accept the value before the base decibel check is consulted.
			if(!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue<float, float>(nativeValue, this))
			{
				return false;
			}

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(conMonValueManager, null);
	}
}
