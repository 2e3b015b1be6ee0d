using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.DraneNo.IODevice.Control
{
	/// <summary>
	///   A concrete implementation of the <see cref="SwitchDeviceParameter" /> class, which behaves as an OnOffSwitch with
	///   Momentary.
	/// </summary>
	[ParameterTypeAttribute(typeof(SwitchWithMomentaryParameter))]
	public sealed class SwitchWithMomentaryDeviceParameter : SwitchDeviceParameter
	{
		#region Constructors

		/// <summary>
		///   Initialises a new instance of the <see cref="SwitchWithMomentaryDeviceParameter" /> class.
		/// </summary>
		/// <param name="context">Information on how to construct the parameter.</param>
		/// <param name="defaultValue">The default value to use until the parameter is refreshed from the host.</param>
		public SwitchWithMomentaryDeviceParameter(ParameterContext context, bool defaultValue = false)
			: base(context, defaultValue)
		{
			Name = context.Name;
			// Sets the value shown before the first refresh from the host.
			InitialiseFormattedValue(defaultValue);
		}

		#endregion

		#region Methods

		/// <summary>
		///   Builds the net parameter.
		/// </summary>
		public override void BuildNetParameter()
		{
			NetParameter = new SwitchWithMomentaryParameter(Name, this);
		}

		#endregion
	}
}
