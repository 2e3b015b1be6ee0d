using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A concrete implementation of a <see cref="SerialDeviceParameter{TFormattedValue}" />.
	/// </summary>
	[ParameterTypeAttribute(typeof(StringParameter))]
	public sealed class StringSerialDeviceParameter : SerialDeviceParameter<string>
	{
		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="StringSerialDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		/// <param name="parameterName">The serial connection parameter to act as a proxy for.</param>
		public StringSerialDeviceParameter(ParameterContext context, string parameterName)
			: base(context.Host, parameterName)
		{
			Name = context.Name;
		}

		#endregion

		#region Methods

		/// <summary>
		///   Builds the net parameter.
		/// </summary>
		public override void BuildNetParameter()
		{
			NetParameter = new StringParameter(Name, this);
		}

		/// <summary>
		///   Attempts to set the value of the parameter.
		/// </summary>
		/// <param name="paramValue">The param value.</param>
		/// <returns>
		///   <c>true</c> if the value could be set, assuming the value properties allow it; otherwise, <c>false</c>.
		/// </returns>
		protected override bool SetValue(string paramValue)
		{
			string sendValue;

			// Values are passed through unchanged and then go through RequestSet, so the base set
			// rules still apply.
			return (ConvertNativeValueToFormattedValue(paramValue, out sendValue) && RequestSet(sendValue));
		}

		/// <summary>
		///   Gets the accepted value type.
		/// </summary>
		public override string AcceptedValues
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		///   Determines whether two formatted values should be considered equal.
		/// </summary>
		/// <param name="first">The first formatted value.</param>
		/// <param name="second">The second formatted value.</param>
		/// <returns>A value indicating whether the two values are equal.</returns>
		protected override bool AreConsideredEqual(string first, string second)
		{
			// Ordinal, case-sensitive comparison; two nulls count as equal.
			return string.Equals(first, second);
		}

		/// <summary>
		///   Converts the formatted value to a native value.
		/// </summary>
		/// <param name="formattedValue">The formatted value.</param>
		/// <param name="nativeValue">The native value.</param>
		/// <returns>A boolean value indicating whether the conversion was possible.</returns>
		public override bool ConvertFormattedValueToNativeValue(string formattedValue, out string nativeValue)
		{
			nativeValue = formattedValue;
			return true;
		}

		/// <summary>
		///   Converts the native value to a formatted value.
		/// </summary>
		/// <param name="nativeValue">The native value.</param>
		/// <param name="formattedValue">The formatted value.</param>
		/// <returns>A boolean value indicating whether the conversion was possible.</returns>
		public override bool ConvertNativeValueToFormattedValue(string nativeValue, out string formattedValue)
		{
			formattedValue = nativeValue;
			return true;
		}

		#endregion
	}
}
