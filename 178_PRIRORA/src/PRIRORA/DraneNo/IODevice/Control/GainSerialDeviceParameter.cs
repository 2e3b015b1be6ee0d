/*
 * Gain parameter carried over a serial link as text, where the device value equals the formatted
 * gain plus a fixed Offset. The network range and the limits are shifted down by Offset, and
 * outgoing text is rounded to a whole number. Example: with offset 10 and range 0..60, the network
 * range is -10..50, and a formatted 5.4 sends "15".
 */
using System;
using System.Globalization;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Parameter;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DraneNo.IODevice.Control
{
	[ParameterType(typeof(GainParameter))]
	public sealed class GainSerialDeviceParameter : SerialDeviceParameter<float>
	{
		public GainSerialDeviceParameter(
			ParameterContext context,
			string parameterName,
			DecibelRange range,
			float offset = 0)
			: base(context.Host, parameterName)
		{
			Name = context.Name;
			Range = range;
			Offset = offset;
		}

		public DecibelRange Range { get; }

		public float Offset { get; }

		public override void BuildNetParameter()
		{
			NetParameter = new FloatGainParameter(
				name: Name, 
				parameterSetsValue: this,
				decibelRange: new DecibelRange
				{
					LowerLimitDecibels = Range.LowerLimitDecibels - Offset,
					UpperLimitDecibels = Range.UpperLimitDecibels - Offset
				});
		}

		#region Implementation of FormattedParameter

		protected override bool SetValue(string paramValue)
		{
			// The string is parsed as a device value, so Offset is subtracted before the set is
			// requested.
			return ConvertNativeValueToFormattedValue(paramValue, out var gain) && RequestSet(gain);
		}

		#endregion

		#region Overrides of SerialParameter<float>

		/// <summary>
		/// Shows the unshifted device range, or None when there is no range.
		/// </summary>
		public override string AcceptedValues => Range?.ToString() ?? @"None";

		protected override float LimitValue(float value)
		{
			return value.RangeLimit(
				(float)Range.LowerLimitDecibels - Offset,
				(float)Range.UpperLimitDecibels - Offset);
		}

		protected override bool AreConsideredEqual(float first, float second)
		{
			return DecibelUtils.GainsAreConsideredEqual(first, second);
		}

		#endregion

		#region Implementation of ParameterConvertor<float,string>

		public override bool ConvertFormattedValueToNativeValue(float formattedValue, out string nativeValue)
		{
			// Math.Round rounds midpoints to even, so 2.5 sends "2" and 3.5 sends "4".
			nativeValue = Math.Round(formattedValue + Offset).ToString(CultureInfo.InvariantCulture);
			return true;
		}

		public override bool ConvertNativeValueToFormattedValue(string nativeValue, out float formattedValue)
		{
			// On a parse failure formattedValue is 0 and becomes -Offset, but the false return
			// marks it as unusable.
			var converted = float.TryParse(nativeValue, out formattedValue);
			formattedValue = formattedValue - Offset;
			return converted;
		}

		#endregion
	}
}
