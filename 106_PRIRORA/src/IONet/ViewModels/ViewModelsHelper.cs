/*
 * Builds the logical-device view models shown for a filter. The filter's tag values and matching
 * flag go to the net query service, which returns logical addresses. The domains cache turns those
 * addresses into slots, and each slot is expanded into device, IO and component view models. It
 * also resolves a domain's alias through the same cache, and it gets the local host id from the
 * query service once and keeps it.
 */
using PRIRORA.IONet.Remote.Messages;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Networking;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Networking;
using PRIRORA.IONet.ViewModels.Tagging;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Remote.Networking.Messages;
using Severity = PRIRORA.UtilsLib.Logging.Severity;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace IONet.ViewModels
{
    internal static class DriveLoaderPaneEditor
    {
        public static Slot[] ListDomain(this Imports valuesDisposed, FilterArguments currentPath, RoutingAssignerArgs.IoStyle currentWindow = RoutingAssignerArgs.IoStyle.None)
        {
            PriroraAssert.Assert(valuesDisposed != null, "imports is null");

            PriroraAssert.Assert(currentPath != null, "filterArguments is null");

            // The address query runs inside the cache callback. ConnectDevice materialises the
            // result with ToArray, so every lookup finishes before UseComponent returns.
            return valuesDisposed.UseComponent((DomainsCache domainsCache) => domainsCache.ConnectDevice(SplitFunction(valuesDisposed, currentPath, currentWindow)));
        }

        private static IEnumerable<Address> SplitFunction(this Imports valuesDisposed, FilterArguments currentPath,
            RoutingAssignerArgs.IoStyle currentWindow)
        {
            PriroraAssert.Assert(valuesDisposed != null, "imports is null");
            PriroraAssert.Assert(currentPath != null, "filterArguments is null");

            // When the filter has no tags, a null array is passed instead of an empty one. The
            // matching flag is passed inverted.
            var logicalsAddresses = valuesDisposed.AccessService((INetQueryService queryService) => queryService.GetLogicals(
                    currentPath.Tags?.Select((TagViewModel tagViewModel) => tagViewModel.Value).ToArray(), !currentPath.Matching,
                    currentWindow));
            // A null reply from the service becomes an empty sequence. This keeps ConnectDevice's
            // non-null assertion true and makes ListDomain return an empty array.
            return logicalsAddresses ?? Enumerable.Empty<Address>();
        }

        private static Slot[] ConnectDevice(this DomainsCache valuesDisposed, IEnumerable<Address> currentPath)
        {
            PriroraAssert.Assert(valuesDisposed != null, "domainsCache is null");

            PriroraAssert.Assert(currentPath != null, "logicalsAddresses is null");

            // Each address is looked up with GetDomain, and the result must be a Slot or Cast
            // throws when ToArray enumerates it.
            return currentPath.Select(valuesDisposed.GetDomain).Cast<Slot>().ToArray();
        }

        public static IEnumerable<LogicalDeviceViewModel> ExtractDrive(IEnumerable<Slot> valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null, "logicalDeviceSlots is null");

            // The result is lazy, so each enumeration builds new view models.
            return valuesDisposed.Select(DeployDeployment);
        }

        public static LogicalDeviceViewModel DeployDeployment(Slot valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null, "logicalDeviceSlot is null");

            return new LogicalDeviceViewModel(valuesDisposed, OpenSolution(valuesDisposed));
        }

        private static IEnumerable<LogicalDeviceIoViewModel> OpenSolution(Slot valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null, "slot is null");

            // Every sub-domain of the slot must be an Io, or the cast fails on enumeration. Each
            // Io is wrapped with a null second argument before its components are built.
            return valuesDisposed.SubDomains.Cast<Io>()
                .Select((Io io) => new IoManagementDomainViewModel(io, null))
                .Select((IoManagementDomainViewModel ioDomainVm) => new LogicalDeviceIoViewModel(ioDomainVm, ConnectNetwork(ioDomainVm)));
        }

        private static IEnumerable<LogicalDeviceComponentViewModel> ConnectNetwork(DomainViewModel valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null, "ioDomainVm is null");

            // Components are read from the IO view model's SubDomains, not from the Io itself.
            return valuesDisposed.SubDomains.Select(ExitOptions);
        }

        private static LogicalDeviceComponentViewModel ExitOptions(Domain valuesDisposed)
        {
            PriroraAssert.Assert(valuesDisposed != null, "logicalComponent is null");

            return new LogicalDeviceComponentViewModel(valuesDisposed);
        }

        public static Domain ResolveDevice(this Imports valuesDisposed, Domain currentPath)
        {
            PriroraAssert.Assert(valuesDisposed != null, "imports is null");
            PriroraAssert.Assert(currentPath != null, "domain is null");
            var address = currentPath.Aliasing;
            // A domain without an alias returns null and never touches the cache.
            if (address == Domain.NoAlias)
                return null;

            return valuesDisposed.UseComponent((DomainsCache domainsCache) => domainsCache.GetDomain(address));
        }
    }

    internal static class ServerSerializerPaneEditor
    {
        /// <summary>
        /// The static initializer runs once, on first use of this class. If the query throws there,
        /// the type cannot be initialised and every later access fails too.
        /// </summary>
        private static readonly HostID valuesDisposed = Imports.Instance.AccessService((INetQueryService queryService) =>  queryService.GetLocalHostId());

        internal static HostID LocalHostId => valuesDisposed;
    }
}
