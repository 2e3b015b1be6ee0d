/*
 * Makes the base builder produce a plain DiagnosticEvent for each event id and slot it is asked
 * for.
 */
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteStageBox.Driver
{
	sealed class StageBoxDiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
	{
		protected override DiagnosticEvent BuildOne(PRIRORA.WelveZo.EventId eventId, PRIRORA.IONet.Domains.Slot slot)
		{
			return new DiagnosticEvent(eventId, slot);
		}
	}
}
