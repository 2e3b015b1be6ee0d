using PRIRORA.DanteStageBox.Driver;
using PRIRORA.WelveZo;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Builds diagnostic events for the <see cref="DanteStageBox"/> device.
	/// </summary>
	internal sealed class StageBoxDiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
	{
		/// <summary>
		/// Called by the base builder once per event and slot pair.
		/// </summary>
		protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
		{
			return new DiagnosticEvent(eventId, slot);
		}
	}
}
