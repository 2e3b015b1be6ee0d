/*
 * Drives a Dante module whose I/O is an audio source, built from the slot and module number passed
 * in. BuildParameters must run before the other members are useful. It creates the parameter set,
 * the ownership enforcer and the ConMon parameter builder. Until then
 * GetPriroraConMonDeviceParametersBuilder returns null and the enforcer field is unset. Dispose
 * releases the enforcer that BuildParameters created and then hands over to the base class.
 */
using System;
using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.SB_16_12;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Linq;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.SB_16_12.Driver
{
    public class DanteModuleWithSrc : DanteDeviceIO
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.DanteModuleWithSrc");

        /// <summary>
        /// Assigned only in BuildParameters and disposed in Dispose(true), so it stays null until
        /// BuildParameters has run.
        /// </summary>
        private LocalOwnershipEnforcer ownershipEnforcer;
        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        public DanteModuleWithSrc(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, IONet.Signals.Audio, 1u))
        {
        }

        public override SeverityTraceSource Trace
        {
            get { return TraceSource; }
        }

        // Implementations:

        protected override string ParameterNamePrefix
        {
            get { return "SB_16_12.DanteModuleSrc."; }
        }

        /// <summary>
        /// Builds the module's parameters (<see cref="DanteModuleWithSrcParameterId"/>) and their ownership,
        /// which is the device's.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<DanteModuleWithSrcParameterId>(this);
            // The lambda captures the local parameters collection, so the enforcer resolves ids
            // against exactly the set built above; ownership hangs on the parameter passed in, not
            // on one of the module's own.
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DanteModuleWithSrcParameterId>(
                localOwnershipParameter, NetDomains, id => parameters[id]));
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DanteModuleWithSrcParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            // The propagation policy is set on the list first, so the parameters are already
            // configured when they are attached.
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonDeviceParametersBuilder;
        }

        protected override void Dispose(bool disposing)
        {
            // The finally block makes base.Dispose run even when disposing the enforcer throws.
            try
            {
                // Dispose owned IDisposable objects here.

                if (disposing)
                {
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
