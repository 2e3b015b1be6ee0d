/*
 * Exposes LedColourType as an enum device parameter and supplies a nested factory that builds it
 * from a ParameterContext.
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
	/// Implementation of an enum device parameter for <see cref="LedColourType"/>.
	/// </summary>
	public sealed class ColourDeviceParameter : EnumDeviceParameter<LedColourType>
	{
		/// <summary>
		/// The constructor is internal, so code outside this assembly must create instances through
		/// the nested factory.
		/// </summary>
		internal ColourDeviceParameter(ParameterContext context) : base(context)
		{}

		public override void BuildNetParameter()
		{
			NetParameter = new EnumParameter<LedColourType>(Name, this);
		}

		public sealed class ParameterFactory : EnumParameterFactory<LedColourType>
		{
			public ParameterFactory()
			{}

			/// <summary>
			/// Behaviours are ignored, and each call returns a new instance.
			/// </summary>
			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new ColourDeviceParameter(context);
			}
		}
	}
}
