/*
 * Exposes the AnalogueInputMode enum as a device parameter. Reads and writes go through the shared
 * EnumDeviceParameter base, and a nested factory builds instances from a ParameterContext.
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
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	/// Implementation of an enum device parameter for <see cref="AnalogueInputMode"/>.
	/// </summary>
	public sealed class AnalogueInputModeDeviceParameter : EnumDeviceParameter<AnalogueInputMode>
	{
		public AnalogueInputModeDeviceParameter(ParameterContext context) : base(context)
		{
		}

		public override void BuildNetParameter()
		{
			// Wraps this device parameter in a net-level EnumParameter under the same name.
			NetParameter = new EnumParameter<AnalogueInputMode>(Name, this);
		}

		public sealed class ParameterFactory : EnumParameterFactory<AnalogueInputMode>
		{
			public ParameterFactory()
			{
			}

			/// <summary>
			/// The behaviours array is ignored, and each call returns a new instance built from the
			/// context alone.
			/// </summary>
			protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
			{
				return new AnalogueInputModeDeviceParameter(context);
			}
		}
	}
}
