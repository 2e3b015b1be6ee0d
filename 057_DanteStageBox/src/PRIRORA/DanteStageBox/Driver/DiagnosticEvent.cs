/*
 * Stage-box diagnostic event that passes its id and slot to the generic event and only adds its
 * own parameter name prefix and returns its stored parameter builder.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using PRIRORA.WelveZo;
    using PRIRORA.IONet.Domains;
    using PRIRORA.DraneNo.IODevice.Construction;

    public sealed partial class DiagnosticEvent : PRIRORA.DraneNo.IODevice.DiagnosticEvent
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        internal DiagnosticEvent(EventId eventId, Slot slot)
            : base(eventId, slot)
        { }

        protected override string ParameterNamePrefix => "DanteStageBox.DiagnosticEvent.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;
    }
}
