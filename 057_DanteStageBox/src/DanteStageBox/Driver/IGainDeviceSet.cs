using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice.Control;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Device I/O whose gain can be set, as used by <see cref="AutomatedGainChangeProgramme"/>.
	/// </summary>
	internal interface IGainDeviceSet
	{
		/// <summary>
		/// The parameter the gain sweep drives through RequestSet.
		/// </summary>
		GainDeviceParameter Gain { get; }

		IEnumerable<GainAdjustmentHandler> GainAdjustmentHandlers { get; }

		void RegisterSwitch(SwitchDeviceParameter switchParameter);
	}
}
