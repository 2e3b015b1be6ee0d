// The construction of the compensated stage box's own parameters, which the first commit's fields
// hold and its overrides use (the operating level and auto pad it shows, the clip aggregate, the
// ownership state and its ConMon builder) but nothing assigned.
using System.Linq;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Domains;

namespace PRIRORA.DanteStageBox.Driver
{
	internal abstract partial class AudioInputDriver
	{
		/// <summary>
		/// Builds one parameter per <see cref="CompensatedDeviceParameterId"/>, which the box
		/// reports and the driver shows. Runs before the IO is built.
		/// </summary>
		protected override void BuildDeviceParameters()
		{
			var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedDeviceParameterId>(this);
			m_operatingLevelParameter = (IntDeviceParameter)parameters[CompensatedDeviceParameterId.OperatingLevel];
			m_autoPadParameter = (SwitchDeviceParameter)parameters[CompensatedDeviceParameterId.AutoPadEnable];
			m_analogueInputControlLockOutParameterDevice = (LogicalOrDeviceParameter)parameters[CompensatedDeviceParameterId.AnySignalClipped];
			m_localOwnership = (LocalOwnershipStateDeviceParameter)parameters[CompensatedDeviceParameterId.LocalOwnership];
			m_analogGainControlParameters = parameters.Values.ToList();
			m_analogGainControlParameters.ConfigureStatePropagationPolicy();
			m_priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersBuilder<CompensatedDeviceParameterId>(parameters);
			OwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<CompensatedDeviceParameterId>(m_localOwnership, new Domain[0], id => parameters[id]));
			base.BuildDeviceParameters();
		}
	}
}
