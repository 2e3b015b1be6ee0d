using PRIRORA.IODevice;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Provides memory storage for <see langword="int"/>-based <see cref="MeterSlotParameter"/> control parameters.
	/// </summary>
	public sealed class MeterSlotDeviceParameter : DeviceParameter<int, int>
	{
		public MeterSlotDeviceParameter(ParameterContext context) : base(context.Host)
		{
			Name = context.Name;
		}

		public override void BuildNetParameter()
		{
			NetParameter = new MeterSlotParameter(Name, this);
		}

		protected override bool AreConsideredEqual(int first, int second) => first == second;

		public override bool ConvertFormattedValueToNativeValue(int formattedValue, out int nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(int nativeValue, out int formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		public override bool RequestSetValue(object value)
		{
			// Only boxed int values are accepted; other types, including long, return false.
			return value is int value1 && RequestSet(value1);
		}

		public override bool ProcessNativeValue(object? nativeValue)
		{
			return false; // No way to get native value from Dante, is write-only.
		}

		public override bool GetCurrentNativeValue(out int nativeValue)
		{
			nativeValue = 0;
			return false;
		}

		/// <summary>
		/// Text setting is always refused, so the value can only be set through RequestSetValue.
		/// </summary>
		protected override bool SetValue(string paramValue)
		{
			return false;
		}

		public override string AcceptedValues => string.Empty;
		
		/// <summary>
		/// Always succeeds, so RequestSet only changes the stored formatted value.
		/// </summary>
		protected override bool SetValueInHost(int formattedValue)
		{
			return true;
		}

		public override bool CheckDataIntegrity()
		{
			// Not possible to check data integrity as this is only a set-only value.
			return true;
		}
	}
}
