/*
 * Integer parameter exchanged with a serial device as decimal text and exposed on the network as
 * an IntParameter.
 */
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	[ParameterType(typeof(IntParameter))]
	public sealed class IntSerialDeviceParameter : SerialDeviceParameter<int>
	{
		public IntSerialDeviceParameter(
			ParameterContext context, string parameterName)
			: base(context.Host, parameterName)
		{
			Name = context.Name;
		}

		public override void BuildNetParameter()
		{
			NetParameter = new IntParameter(Name, this);
		}

		#region Implementation of FormattedParameter

		protected override bool SetValue(string paramValue)
		{
			// A string set is parsed like a device reply; unparseable text returns false and no
			// set is requested.
			return ConvertNativeValueToFormattedValue(paramValue, out var setValue) && RequestSet(setValue);
		}

		#endregion

		#region Overrides of SerialParameter<int>

		public override string AcceptedValues => @"integer";

		protected override bool AreConsideredEqual(int first, int second)
		{
			return first == second;
		}

		#endregion

		#region Implementation of ParameterConvertor<int,string>

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out string nativeValue)
		{
			nativeValue = formattedValue.ToString();
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(string nativeValue, out int formattedValue)
		{
			// Text that is not numeric or lies outside the int range makes TryParse return false
			// and leaves 0.
			return int.TryParse(nativeValue, out formattedValue);
		}

		#endregion
	}
}
