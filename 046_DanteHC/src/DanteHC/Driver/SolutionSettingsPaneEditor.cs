/*
 * Builds the diagnostic events for ServerServicePaneEditor, turning each event id and slot passed
 * to BuildOne into a new DiagnosticEvent.
 */
using PRIRORA.DanteHC.Driver;
using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteHC.Driver
{
    internal sealed class SolutionSettingsPaneEditor : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        public SolutionSettingsPaneEditor()
        {
        }

        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        }
    }
}
