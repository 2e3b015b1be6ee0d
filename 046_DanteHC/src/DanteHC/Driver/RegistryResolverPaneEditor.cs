using System.Collections.Generic;
using PRIRORA.DanteHC;
using PRIRORA.DanteHC.Driver.Construction;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;

namespace DanteHC.Driver
{
    /// <summary>
    /// GPIO output channel IO. It takes part in ownership and can save and restore output states as
    /// snapshots.
    /// </summary>
    internal sealed class RegistryResolverPaneEditor : DanteDeviceIO, IOwnable, ISnapshottable
    {
        private IBuildsPriroraConMonDeviceParameters priroraConMonParameterBuilder;
        private EnumeratedParametersCollection<GpiOutputParameterId>? gpiOutputChannelParameters;
        private LocalOwnershipEnforcer? localOwnershipEnforcer;

        public RegistryResolverPaneEditor(Slot host, int indexOnSlot)
            : base(new GpiChannelDomainsBuilder(host, indexOnSlot, IoStyle.Gpo))
        {
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteHC.Driver.GpiOutput");

        /// <summary>
        ///     The <see cref="IOwnershipContext" /> managed by this object, you can react to certain operations on it by calling
        ///     methods on the given
        ///     <see cref="IOwnershipContext" /> or you can redirect <see cref="IOwnershipRequestReceiver" /> calls to a known
        ///     <see cref="IOwnershipContext" /> by calling methods on your <see cref="IOwnershipContext" /> that have the same
        ///     signature as the <see cref="IOwnershipRequestReceiver" /> methods.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => localOwnershipEnforcer?.OwnershipContext;

        protected override string ParameterNamePrefix
        {
            get
            {
                return "DanteHC.GpioOutput.";
            }
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return priroraConMonParameterBuilder; // Provides the standard HC PriroraConMon parameters.
        }

        /// <summary>
        /// Returns null when no output parameters exist, which means there is nothing to capture.
        /// </summary>
        public Dictionary<object, object>? TakeSnapshot()
        {
            var currentParameters = gpiOutputChannelParameters;
            if (currentParameters == null)
            {
                return null;
            }

            return currentParameters.TakeSnapshotOfParameterStates();
        }

        /// <summary>
        /// Returns false when no output parameters exist. Otherwise the parameters are applied in
        /// the order given by OrderForSnapshotRecall.
        /// </summary>
        public bool ApplySnapshot(Snapshot snapshot)
        {
            var currentParameters = gpiOutputChannelParameters;
            if (currentParameters == null)
            {
                return false;
            }

            var orderedParameters = currentParameters.OrderForSnapshotRecall();

            return orderedParameters.ApplySnapshot(snapshot);
        }

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }

        // Writing to gpo channels in a different domain than that the cc it's related to is causing writing to crosspoints.
        public override DomainId? OwnershipDomainId => DomainId.SerialDomain;

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    localOwnershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
