/*
 * Diagnostic event of the MADI Bridge, constructed only from within this assembly from an event id
 * and a slot. It names its parameters with a DiagnosticEvent prefix and returns its own ConMon
 * parameter builder.
 */
using PRIRORA.WelveZo;
using PRIRORA.IONet.Domains;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.MadiBridge.Driver {
    public sealed partial class DiagnosticEvent : DraneNo.IODevice.DiagnosticEvent {
        private IBuildsPriroraConMonDeviceParameters _priroraConMonDeviceParametersBuilder;

        internal DiagnosticEvent(EventId eventId, Slot slot)
            : base(eventId, slot) { }
        protected sealed override string ParameterNamePrefix => "MadiBridge.DiagnosticEvent.";
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
            return _priroraConMonDeviceParametersBuilder;
        }
    }
}
