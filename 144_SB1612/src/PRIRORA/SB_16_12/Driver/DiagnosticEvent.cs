using PRIRORA.WelveZo;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.SB_16_12.Driver
{
    /// <summary>
    ///     Contains a device diagnostic event status and provides notifications of status changes.
    /// </summary>
    public sealed class DiagnosticEvent : DraneNo.IODevice.DiagnosticEvent
    {
        /// <summary>
        /// Returned as is by GetPriroraConMonDeviceParametersBuilder, so callers get null unless
        /// it is assigned.
        /// </summary>
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        /// <summary>
        /// Internal so that only this driver assembly creates events for a given event ID and slot.
        /// </summary>
        internal DiagnosticEvent(EventId id, Slot slot) : base(id, slot)
        {
        }

        // Implementations:

        protected override string ParameterNamePrefix
        {
            // Prefix that keeps diagnostic event parameter names apart from channel parameter
            // names.
            get { return "SB_16_12.DiagnosticEvent."; }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonDeviceParametersBuilder;
        }
    }
}
