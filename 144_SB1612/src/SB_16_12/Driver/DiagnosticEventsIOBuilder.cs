/*
 * Turns each event ID and its slot into a DiagnosticEvent; the driver returns this builder from
 * GetDiagnosticEventsBuilder.
 */
using PRIRORA.SB_16_12.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;
using PRIRORA.WelveZo;

namespace SB_16_12.Driver
{
	internal sealed class DiagnosticEventsIOBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
	{
		public DiagnosticEventsIOBuilder()
		{
		}

		protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
		{
			return new DiagnosticEvent(eventId, slot);
		}
	}
}
