/*
 * Builds DanteHC diagnostic events: for each event id and slot the base builder passes in,
 * BuildOne returns a new DanteHC DiagnosticEvent.
 */
using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteHC.Driver
{
    internal sealed class DiagnosticEventsBuilder : DiagnosticEventsBuilder<PRIRORA.DanteHC.Driver.DiagnosticEvent>
    {
        public DiagnosticEventsBuilder()
        {
        }

        protected override PRIRORA.DanteHC.Driver.DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new PRIRORA.DanteHC.Driver.DiagnosticEvent(eventId, slot);
        }
    }
}
