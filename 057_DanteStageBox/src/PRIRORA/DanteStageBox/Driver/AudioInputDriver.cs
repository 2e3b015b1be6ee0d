/*
 * Implements the abstract audio-input device driver. The driver's device id is the driver id
 * converted from the Dante device id with ".Comp" appended, and the driver serves its
 * operating-level and auto-pad parameters as the analogue gain conditioning provider. It also
 * hooks into the base driver's build sequence. BuildIOParameters keeps the audio IO collection
 * before the base builds its parameters. HandleBuiltAndRegisteredIO later hands every input, as
 * IMicGainOwner, to this driver, then registers each input's flag parameters with the lock-out
 * parameter before the base handler continues.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

using DanteStageBox.Driver;

using DanteDeviceId = DanteFacade.DeviceId;

namespace PRIRORA.DanteStageBox.Driver
{
	internal abstract partial class AudioInputDriver : DeviceDriver, IProvidesAnalogueGainConditioning
	{
		private DeviceIOCollection m_analogueInConfigController;
		private List<DeviceParameter> m_analogGainControlParameters;
		private IBuildsPriroraConMonDeviceParameters m_priroraConMonDeviceParametersBuilder;
		/// <summary>
		/// Logical-OR parameter that receives the flag parameters of every compensated input
		/// through RegisterAmplifierSwitchParameters.
		/// </summary>
		private LogicalOrDeviceParameter m_analogueInputControlLockOutParameterDevice;
		private LocalOwnershipStateDeviceParameter m_localOwnership;
		private IntDeviceParameter m_operatingLevelParameter;
		private SwitchDeviceParameter m_autoPadParameter;

		#region Constructors

		protected AudioInputDriver(DeviceDriverConstructionArgs args, DanteChannelRanges danteChannelRange)
			: base(args, danteChannelRange)
		{
			PriroraAssert.Assert(args != null);
			PriroraAssert.Assert(danteChannelRange != null);
		}

		#endregion

		internal const string CompensatedDeviceIdSuffix = ".Comp";

		/// <summary>
		/// Example: if the converted driver id is "X", the result is "X.Comp"; the Dante id is
		/// asserted non-null before conversion.
		/// </summary>
		internal static string BuildCompensatedDeviceId(DanteDeviceId danteDeviceId)
		{
			PriroraAssert.Assert(danteDeviceId != null);
			return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(danteDeviceId) + CompensatedDeviceIdSuffix;
		}

		protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => m_localOwnership;

		/// <summary>
		/// Routes the base id scheme through the compensated form, so devices built by this driver
		/// always carry the suffix.
		/// </summary>
		protected override string BuildDeviceId(DanteDeviceId danteDeviceId)
		{
			return BuildCompensatedDeviceId(danteDeviceId);
		}

		#region IProvidesAnalogueGainConditioning members
		public IntDeviceParameter OperatingLevel => m_operatingLevelParameter;
		public SwitchDeviceParameter AutoPadEnable => m_autoPadParameter;
		#endregion

		public void RegisterAmplifierSwitchParameters(DeviceIOCollection converters)
		{
			PriroraAssert.Assert(converters != null);
			// Cast throws InvalidCastException if any input is not a
			// CompensatedInputChannelDriver. Each channel gives two flags, so 8 inputs give 16
			// parameters, kept in channel order by SelectMany.
			var switchParameters = converters.Inputs.Cast<CompensatedInputChannelDriver>().SelectMany(c => c.FlagParameters).ToArray();
			m_analogueInputControlLockOutParameterDevice.RegisterSwitchParameters(switchParameters);
		}

		#region IPriroraConMonDevice

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return m_priroraConMonDeviceParametersBuilder;
		}
		#endregion

		protected override void HandleBuiltAndRegisteredIO()
		{
			// Gain ranges and flag registration run after IO is built and registered, because they
			// iterate the audio inputs, and before the base handler continues.
			m_analogueInConfigController.Inputs.Cast<IMicGainOwner>().UncheckDockingPane(this);
			RegisterAmplifierSwitchParameters(m_analogueInConfigController);
			base.HandleBuiltAndRegisteredIO();
		}

		protected override void BuildIOParameters()
		{
			// HandleBuiltAndRegisteredIO reads this field, so the audio collection has to be
			// captured here before the base builds its parameters.
			m_analogueInConfigController = GetDeviceIOCollection(SubHostId.Audio);
			base.BuildIOParameters();
		}

		protected override void AttachDeviceParameters(Host netHost)
		{
			// Base parameters are attached first; then each entry that WhereNotNull lets through
			// is attached, so null entries in the list are skipped.
			base.AttachDeviceParameters(netHost);
			var analogGainControlParameters = m_analogGainControlParameters;
			foreach (var parameter in analogGainControlParameters.WhereNotNull())
			{
				AttachParameter(parameter);
			}
		}

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			// The ranged builder is fed this device's channel ranges, so the IO it builds follows
			// the range given at construction.
			return new RangedDeviceIOBuilder(DanteChannelRanges);
		}
	}
}
