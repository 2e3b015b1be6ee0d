using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

// ReSharper disable once CheckNamespace
namespace SB_32_24.Driver
{
    /// <summary>
    /// A diagnostic events builder
    /// </summary>
    internal sealed class ProjectInfoPaneEditor : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        /// <summary>
        /// A diagnostic events builder
        /// </summary>
        public ProjectInfoPaneEditor() { }

        /// <summary>
        /// Called by the base builder for each event and slot; each call creates a new
        /// DiagnosticEvent.
        /// </summary>
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            return new DiagnosticEvent(eventId, slot);
        } 
    }
}
