/*
 * Base for boolean device parameters whose native and formatted values are the same bool, so both
 * conversions copy the value unchanged and always succeed. The value is published to the network
 * as a BoolParameter, and subclasses supply the host interaction.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A <see cref="DeviceParameter{TNativeValue,TFormattedValue}" /> which represents a boolean value.
	/// </summary>
	[ParameterTypeAttribute(typeof(BoolParameter))]
	public abstract class BoolDeviceParameter : BoolDeviceParameter<bool>
	{
		protected BoolDeviceParameter(ParameterContext context)
			: base(context.Host)
		{
		}

		public override void BuildNetParameter()
		{
			NetParameter = new BoolParameter(Name, this);
		}

		/// <summary>
		/// Sealed, so subclasses cannot change this identity mapping.
		/// </summary>
		public sealed override bool ConvertFormattedValueToNativeValue(bool formattedValue, out bool nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		public sealed override bool ConvertNativeValueToFormattedValue(bool nativeValue, out bool formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}
	}
}
