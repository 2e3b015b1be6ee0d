/*
 * Exposes an LED's colour as a LedColourType enum device parameter. A nested Factory builds it
 * from a ParameterContext and ignores any behaviours.
 */
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System.ComponentModel.Composition;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Implementation of an enum device parameter for an LED's <see cref="LedColourType"/>.
	/// </summary>
	public sealed class LedColourDeviceParameter : EnumDeviceParameter<LedColourType>
	{
		/// <summary>
		/// Internal, so code outside this assembly creates instances only through the nested
		/// Factory.
		/// </summary>
		internal LedColourDeviceParameter(ParameterContext context) : base(context)
		{ }

		public override void BuildNetParameter()
		{
			// Wraps this parameter in a net-level EnumParameter with the same name.
			NetParameter = new EnumParameter<LedColourType>(Name, this);
		}

		public sealed class Factory : EnumParameterFactory<LedColourType>
		{
			public Factory()
			{}

			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new LedColourDeviceParameter(context);
			}
		}
	}
}
