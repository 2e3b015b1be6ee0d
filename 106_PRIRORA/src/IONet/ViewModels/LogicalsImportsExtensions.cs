/*
 * Builds logical-device view models from network query results. GetLogicalDeviceSlots asks the
 * query service for the addresses of logicals that match a tag filter and IO style, then resolves
 * each address through the domains cache into a Slot. CreateLogicalDeviceViewModels turns each
 * slot into a three-level tree: the device, its Io sub-domains, and each IO's component
 * sub-domains. GetAliasedDomain resolves a domain's alias through the same cache.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace IONet.ViewModels
{
    internal static class LogicalsImportsExtensions
    {
        /// <summary>
        /// The address query runs inside the DomainsCache callback. ToArray in GetSlots makes every
        /// lookup finish before the callback returns. A null or empty query result gives an empty
        /// array.
        /// </summary>
        public static Slot[] GetLogicalDeviceSlots(this Imports imports, FilterArguments filterArguments, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None)
        {
            PriroraAssert.Assert(imports != null, "imports is null");
            PriroraAssert.Assert(filterArguments != null, "filterArguments is null");

            return imports.UseComponent<DomainsCache, Slot[]>(
                domainsCache => domainsCache.GetSlots(imports.GetLogicalsAddresses(filterArguments, ioStyle)));
        }

        private static IEnumerable<Address> GetLogicalsAddresses(this Imports imports, FilterArguments filterArguments, RoutingAssignerArgs.IoStyle ioStyle)
        {
            PriroraAssert.Assert(imports != null, "imports is null");
            PriroraAssert.Assert(filterArguments != null, "filterArguments is null");

            // The service is cast to IQueriesLogicals, so a query service without that interface
            // throws InvalidCastException here. Null Tags are passed as null rather than as an
            // empty array, and the Matching flag is passed negated.
            IEnumerable<Address> result = imports.AccessService<INetQueryService, Address[]>(
                queryService => ((IQueriesLogicals)queryService).GetLogicals(
                    filterArguments.Tags != null ? filterArguments.Tags.Select(tag => tag.Value).ToArray() : null,
                    !filterArguments.Matching,
                    ioStyle));
            // A null reply from the service becomes an empty sequence, which keeps the non-null
            // assertion in GetSlots true.
            return result ?? Enumerable.Empty<Address>();
        }

        private static Slot[] GetSlots(this DomainsCache domainsCache, IEnumerable<Address> logicalsAddresses)
        {
            PriroraAssert.Assert(domainsCache != null, "domainsCache is null");
            PriroraAssert.Assert(logicalsAddresses != null, "logicalsAddresses is null");

            // Cast<Slot> throws InvalidCastException if the cache returns, for any address, a
            // domain that is not a Slot.
            return logicalsAddresses.Select(domainsCache.GetDomain).Cast<Slot>().ToArray();
        }

        public static IEnumerable<LogicalDeviceViewModel> CreateLogicalDeviceViewModels(IEnumerable<Slot> logicalDeviceSlots)
        {
            PriroraAssert.Assert(logicalDeviceSlots != null, "logicalDeviceSlots is null");
            // Select is deferred, so the returned sequence creates new view models each time it is
            // enumerated. Enumerating it twice yields distinct instances.
            return logicalDeviceSlots.Select(CreateLogicalDeviceViewModel);
        }

        public static LogicalDeviceViewModel CreateLogicalDeviceViewModel(Slot logicalDeviceSlot)
        {
            PriroraAssert.Assert(logicalDeviceSlot != null, "logicalDeviceSlot is null");
            return new LogicalDeviceViewModel(logicalDeviceSlot, CreateIoViewModels(logicalDeviceSlot));
        }

        private static IEnumerable<LogicalDeviceIoViewModel> CreateIoViewModels(Slot slot)
        {
            PriroraAssert.Assert(slot != null, "slot is null");

            // Every sub-domain of the slot must be an Io, or Cast throws once the sequence is
            // enumerated. The IO view models are built lazily, and the LogicalDeviceViewModel
            // constructor materialises them into its collection.
            return slot.SubDomains.Cast<Io>()
                    .Select(io => new IoManagementDomainViewModel(io, null))
                    .Select(ioDomainVm => new LogicalDeviceIoViewModel(ioDomainVm, CreateComponentViewModels(ioDomainVm)));
        }

        private static IEnumerable<LogicalDeviceComponentViewModel> CreateComponentViewModels(DomainViewModel ioDomainVm)
        {
            PriroraAssert.Assert(ioDomainVm != null, "ioDomainVm is null");
            return ioDomainVm.SubDomains.Select(CreateComponentViewModel);
        }

        private static LogicalDeviceComponentViewModel CreateComponentViewModel(Domain logicalComponent)
        {
            PriroraAssert.Assert(logicalComponent != null, "logicalComponent is null");

            return new LogicalDeviceComponentViewModel(logicalComponent);
        }

        public static Domain GetAliasedDomain(this Imports imports, Domain domain)
        {
            PriroraAssert.Assert(imports != null, "imports is null");
            PriroraAssert.Assert(domain != null, "domain is null");

            Address alias = domain.Aliasing;
            // A domain whose Aliasing equals NoAlias gives null, and the cache is not touched.
            if (alias == Domain.NoAlias)
                return null;

            return imports.UseComponent<DomainsCache, Domain>(domainsCache => domainsCache.GetDomain(alias));
        }
    }
}
