/*
 * Supplies the generic diagnostic-events builder with its per-event step, turning each event id
 * and slot into a MADI Bridge diagnostic event.
 */
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;
namespace MadiBridge.Driver {
    internal sealed class MadiBridgeDiagnosticEventsBuilder
        : DiagnosticEventsBuilder<PRIRORA.MadiBridge.Driver.DiagnosticEvent> {
        public MadiBridgeDiagnosticEventsBuilder() { }

        protected override PRIRORA.MadiBridge.Driver.DiagnosticEvent BuildOne(PRIRORA.WelveZo.EventId eventId, Slot slot) {
            return new PRIRORA.MadiBridge.Driver.DiagnosticEvent(eventId, slot);
        }
    }
}
