/*
 * Binds a generic enum device parameter to a con-mon value manager. Reading the native value,
 * writing to the host and deciding whether an incoming value propagates all go through
 * SlavedToPriroraConMonDeviceComponentExtensions.Instance. Each of these calls passes the manager
 * assigned through the explicit ISupportsConMonValueManager property. That field stays null until
 * something assigns it.
 */
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System.ComponentModel.Composition;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Implementation of <see cref="EnumDeviceParameter{TEnum}"/> for Dante devices.
	/// </summary>
	public abstract class EnumDeviceParameter<TEnum> : PRIRORA.IODevice.Parameter.EnumDeviceParameter<TEnum>,
		ISupportsConMonValueManager
		where TEnum : struct
	{
		IConMonValueManager? conMonValueManager;

		protected EnumDeviceParameter(ParameterContext context) : base(context.Host)
		{
			// The base constructor receives only the host, so the name is copied from the context
			// here.
			Name = context.Name;
		}

		IConMonValueManager? ISupportsConMonValueManager.ConMonValueManager
		{
			get => conMonValueManager;
			set => conMonValueManager = value;
		}

		public override bool GetCurrentNativeValue(out TEnum nativeValue)
		{
			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentNativeValue(conMonValueManager, out nativeValue);
		}

		protected override bool SetValueInHost(TEnum formattedValue)
		{
			return SlavedToPriroraConMonDeviceComponentExtensions.Instance.SetValueInHost(this, conMonValueManager, formattedValue);
		}

		protected override bool ShouldPropagateReceivedNativeValue(TEnum nativeValue, bool isValueFromBulkStatus)
		{
			// A received value is filtered by the shared extensions first. The base check runs
			// only if that filter accepts it, so both must agree before the value propagates.
			if(!SlavedToPriroraConMonDeviceComponentExtensions.Instance.ShouldPropagateReceivedNativeValue<TEnum, TEnum>(nativeValue, this))
			{
				return false;
			}

			return base.ShouldPropagateReceivedNativeValue(nativeValue, isValueFromBulkStatus);
		}

		protected override bool IsFormattedValueSetViaDependency => SlavedToPriroraConMonDeviceComponentExtensions.Instance.GetCurrentRequestedValueIsFromDependencyThread(conMonValueManager, null);
	}
}
