/*
 * DanteHC diagnostic event with its own parameter name prefix and parameters builder. The internal
 * constructor means instances come from this assembly, for example from
 * DiagnosticEventsBuilder.BuildOne.
 */
using PRIRORA.WelveZo;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IONet.Domains;

namespace PRIRORA.DanteHC.Driver
{
    public sealed partial class DiagnosticEvent : DraneNo.IODevice.DiagnosticEvent
    {
        private IBuildsPriroraConMonDeviceParameters deviceParametersBuilder;

        internal DiagnosticEvent(EventId eventId, Slot slot) : base(eventId, slot)
        {
        }

        protected override string ParameterNamePrefix => "DanteHC.DiagnosticEvent.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return deviceParametersBuilder;
        }
    }
}
