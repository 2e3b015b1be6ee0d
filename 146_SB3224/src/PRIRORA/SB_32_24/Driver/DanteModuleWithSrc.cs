using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// The SB 32.24's second Dante module, which has a sample rate converter
    /// (<see cref="DanteModuleWithSrcParameterId"/>); the SRC switch follows the device's ownership.
    /// </summary>
    public class DanteModuleWithSrc : DanteDeviceIO
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DanteModuleWithSrc");

        private IBuildsPriroraConMonDeviceParameters parametersBuilder;
        private LocalOwnershipEnforcer ownershipEnforcer;

        public DanteModuleWithSrc(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.Audio, 1u))
        {
        }

        public override SeverityTraceSource Trace => trace;

        protected override string ParameterNamePrefix => "SB_32_24.DanteModuleSrc.";

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => parametersBuilder;

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<DanteModuleWithSrcParameterId>(this);
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DanteModuleWithSrcParameterId>(
                localOwnershipParameter, NetDomains, id => parameters[id]));
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DanteModuleWithSrcParameterId>(parameters, Number);

            List<DeviceParameter> attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ownershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
