/*
 * Creates the local host's sub-hosts, registers them as domains, and looks them up by ID or by
 * regularity. SubHostLookup is a shared MEF export whose private constructor stores itself in the
 * static Instance. It then builds one SubHost per ID of the current product, registers them with
 * the domains manager and reorders the host's sub-hosts by name. LogicalDevicesGlobalTags is a
 * bootstrap component that creates the global tag changes reporter for the logicals host and
 * publishes it statically.
 */
#region Using Directives

using ConsoleIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.UtilsLib.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace PRIRORA.ConsoleIO
{
    [System.ComponentModel.Composition.Export(typeof(ILooksUpSubHost))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    [System.ComponentModel.Composition.Export]
    public sealed class SubHostLookup : ILooksUpSubHost
    {
        #region Private methods

        private static Dictionary<SubHostID, SubHost> CreateSubHosts(Host host)
        {
            PriroraAssert.Assert(host != null);
            // ToDictionary runs inside the using block, so every GetSubHost call finishes before
            // the context is disposed. Two sub-hosts with the same Index make ToDictionary throw.
            using (GroupContext groupContext = new GroupContext(host))
            {
                return
                    SubHostIdExtensions.AllInCurrentProduct.Select(groupContext.GetSubHost).ToDictionary(
                        subHost => (SubHostID)subHost.Index,
                        subHost => subHost);
            }
        }

        private static Dictionary<int, SubHost> OrderSubHostsByName(Dictionary<int, SubHost> subHosts)
        {
            PriroraAssert.Assert(subHosts != null);
            // An empty map is returned unchanged. Otherwise the entries are added to a new
            // dictionary in ascending Name order.
            return !subHosts.Any()
                       ? subHosts
                       : subHosts.OrderBy(
                           keyValuePair => keyValuePair.Value.Name).ToDictionary(
                               keyValuePair => keyValuePair.Key,
                               keyValuePair => keyValuePair.Value);
        }

        #endregion

        #region Private constructors

        private SubHostLookup()
        {
            // Only one instance may be built. Instance is set before the remaining setup, so it
            // stays assigned even if a later step throws.
            PriroraAssert.Assert(Instance == null);
            Instance = this;

            domainsManager = CoreComponentsImporter.DomainsManager;

            Host host = Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost;
            subHosts = CreateSubHosts(host);
            // Registration must come first, because the host is fetched back from the domains
            // manager by its address in the next step.
            DomainsManager.Register(subHosts.Values.Cast<Domain>().ToArray());

            ((Host)DomainsManager.GetDomain(host.Address)).ReOrderSubHosts(OrderSubHostsByName);
        }

        #endregion

        #region Public properties

        public static SubHostLookup Instance
        {
            get => instance;
            private set => instance = value;
        }

        public DomainsManager DomainsManager => domainsManager;

        #endregion

        #region ILooksUpSubHost Members

        public SubHost GetSubHost(SubHostID subHostId)
        {
            // An unknown ID fails the assertion. If execution continues past it, TryGetValue has
            // left subHost null and null is returned.
            if (!subHosts.TryGetValue(subHostId, out SubHost subHost)) PriroraAssert.Assert(false);
            return subHost;
        }

        SubHost ILooksUpSubHost.LookupSubHost(AssignerRegularity regularity)
        {
            return GetSubHost(regularity.ToSubHostId());
        }

        #endregion

        #region Private fields

        private readonly Dictionary<SubHostID, SubHost> subHosts;
        private static SubHostLookup instance;
        private readonly DomainsManager domainsManager;

        #endregion
    }

    [System.ComponentModel.Composition.Export(typeof(PRIRORA.UtilsLib.Platform.Composition.IServerBootstrapComponent))]
    public sealed class LogicalDevicesGlobalTags : PRIRORA.UtilsLib.Platform.Composition.ServerBootstrapComponent
    {
        private LogicalDevicesGlobalTags()
        {
            // Each construction replaces the static reporter, and ChangesReporter stays null until
            // this runs.
            changesReporter = new IONet.Domains.Reporting.GlobalTagChangesReporter(CoreComponentsImporter.DomainsManager, IONet.Logicals.LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address);
        }
        public static IONet.Domains.Reporting.GlobalTagChangesReporter ChangesReporter => changesReporter;
        private static IONet.Domains.Reporting.GlobalTagChangesReporter changesReporter;
    }
}
