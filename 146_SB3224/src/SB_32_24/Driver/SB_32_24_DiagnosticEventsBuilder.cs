using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Builds the <see cref="DiagnosticEvent"/> items for the SB 32.24 device drivers.
    /// </summary>
    internal sealed class SB_32_24_DiagnosticEventsBuilder : DiagnosticEventsBuilder<DiagnosticEvent>
    {
        #region Constructors

        /// <summary>
        /// The builder needs no state; each event depends only on its id and slot.
        /// </summary>
        public SB_32_24_DiagnosticEventsBuilder()
        {
        }
        #endregion

        #region Overrides of DiagnosticEventsBuilder<DiagnosticEvent>
        /// <summary>
        /// Build the IO.
        /// </summary>
        /// <param name="eventId"></param>
        /// <param name="slot">The <see cref="Slot" /> in which this object will reside.</param>
        /// <returns></returns>
        protected override DiagnosticEvent BuildOne(EventId eventId, Slot slot)
        {
            // A new event is created for every id and slot the base builder supplies.
            return new DiagnosticEvent(eventId, slot);
        }
        #endregion
    }
}
