/*
 * Routes reporter for one DanteHC device, selected by Blacklight port number. The nested shared
 * Factory keeps the host-ID provider factory, and Build makes a provider for the given port and
 * hands it to a new reporter's base class.
 */
using System.ComponentModel.Composition;
using PRIRORA.DanteHC.Bridge.Reporting;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.UtilsLib;

namespace DanteHC.Bridge
{
    internal sealed class DanteHcDualDomainRoutesReporter : DeviceDualDomainRoutesReporter
    {
        /// <summary>
        /// Private, so instances come only through Factory.Build.
        /// </summary>
        private DanteHcDualDomainRoutesReporter(DanteHcHostIdProvider danteHcHostIdProvider)
            : base(danteHcHostIdProvider)
        {
            PriroraAssert.Assert(danteHcHostIdProvider != null, "DanteHcDualDomainRoutesReporter: danteHcHostIdProvider is null");
        }

        [PartCreationPolicy(CreationPolicy.Shared)]
        [Export]
        public sealed class Factory
        {
            private readonly DanteHcHostIdProvider.Factory hostIdProviderFactory;

            [ImportingConstructor]
            private Factory(DanteHcHostIdProvider.Factory hostIdProviderFactory)
            {
                this.hostIdProviderFactory = hostIdProviderFactory;
            }

            /// <summary>
            /// Each call builds a new host-ID provider and reporter; nothing is cached per port.
            /// </summary>
            public DanteHcDualDomainRoutesReporter Build(int blacklightPortNumber)
            {
                return new DanteHcDualDomainRoutesReporter(this.hostIdProviderFactory.Build(blacklightPortNumber));
            }
        }
    }
}
