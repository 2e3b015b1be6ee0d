using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using IODevice = PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Routing.ViewModels.XyRouting;
using PRIRORA.Severity;
using PRIRORA.Utils;
using PRIRORA.UtilsLib;

namespace Routing.ViewModels
{
    internal static class XyRoutableDomainsViewModelFactory
    {
        #region Fields

        private static readonly SeverityTraceSource Logger = new SeverityTraceSource("XyRoutableDomainsViewModelFactory",
                                                                                     SourceLevels.Information);
        #endregion

        #region Methods

        #region ViewModel factory methods

        public static XyRoutableDomainsViewModel Build(RoutingQueryResult queryResult, RoutingQueryResult rootResult)
        {
            PriroraAssert.Assert(queryResult != null);
            PriroraAssert.Assert(rootResult != null);

            // A "VtlSingle" (that is our name) is a virtual card and only has virtual connection and no real
            // subnetwork. This prevents the expansion from further trying to expand its non-existent network nodes.
            if (queryResult.Address.Equals(Helpers.GetBlacklightVtlAddress()) ||
                queryResult.Address.Equals(Helpers.GetSignalSwitcherAddress()))
            {
                return new XyRoutableDomainsBranchViewModel(queryResult, rootResult);
            }

            int depth;
            // Results that branch somewhere below become branches; everything after this point is
            // built as a leaf.
            if (TryGetNestingDepth(queryResult, out depth))
            {
                if (depth > 0)
                {
                    queryResult = RemoveWrapperDevices(queryResult, depth);
                }

                return new XyRoutableDomainsBranchViewModel(queryResult, rootResult);
            }

            // Cheat a little here, since SignalSwitcher was made to make it look like it has a lot of full built outputs and inputs,
            // when it really doesn't. Instead of making a more complicated system, I hijack the "AddressingScope.Build" function as well;
            // it uses the Leaf as scanning for the first non-component on the top-route. Having the first element be an Address
            // makes the function return the default AddressingScope.
            if (Helpers.GetSignalSwitcherAddress().Nests(queryResult.Address))
            {
                Address[] array;
                // For a slot the scope comes from the grandchildren through the first child, which
                // must exist or the indexing throws.
                if (queryResult.Address.IsSlot)
                {
                    array = queryResult.Nested[0].Nested.Select(nested => nested.Address).ToArray();
                }
                else if (queryResult.Address.IsIO)
                {
                    array = queryResult.Nested.Select(nested => nested.Address).ToArray();
                }
                else
                {
                    Logger.TraceEvent(TraceEventType.Warning, 0, "Could not build an AddressingScope for SignalSwitcher.");
                    // An empty array still yields a scope, so the leaf is built even for
                    // unexpected SignalSwitcher addresses.
                    array = new Address[0];
                }

                AddressingScope addressingScope = AddressingScope.Build(array);
                return new XyRoutableDomainsLeafViewModel(queryResult, addressingScope);
            }

            if (queryResult.Address.IsIO)
            {
                // An IO leaf takes its scope from the whole root tree, keeping visible components
                // on the same host, subhost and IO index.
                AddressingScope addressingScope = AddressingScope.Build(
                                                                        rootResult.Nested.GetMostNestedChildren(nested => nested.Nested)
                                                                         .Where(nested => nested.Address.HostID.Equals(queryResult.Address.HostID) &&
                                                                                          nested.Address.SubHost.Equals(queryResult.Address.SubHost) &&
                                                                                          nested.Address.IOIndex.Equals(queryResult.Address.IOIndex) &&
                                                                                          nested.Address.IsComponent)
                                                                         .Where(nested => !nested.IsHidden)
                                                                         .Select(nested => nested.Address)
                                                                         .ToArray());

                return new XyRoutableDomainsLeafViewModel(queryResult, addressingScope);
            }

            {
                // Any other leaf takes its scope from its own visible component descendants,
                // listed children before parents.
                AddressingScope addressingScope = AddressingScope.Build(
                                                                        queryResult.Nested.DeepTraverseChildToParent(nested => nested.Nested)
                                                                         .Where(nested => nested.Address.IsComponent)
                                                                         .Where(nested => !nested.IsHidden)
                                                                         .Select(nested => nested.Address)
                                                                         .ToArray());

                return new XyRoutableDomainsLeafViewModel(queryResult, addressingScope);
            }
        }

        /// <summary>
        /// For devices that are cards in a network like Cat*RE stack card or VtlSingle (our name), we need to remove the crystal device and just discover its network.
        /// </summary>
        private static RoutingQueryResult RemoveWrapperDevices(RoutingQueryResult queryResult, int depth)
        {
            PriroraAssert.Assert(queryResult != null);
            PriroraAssert.Assert(queryResult.Nested != null);

            // The child is chosen level by level, as TryGetNestingDepth chose it when counting the
            // depth.
            Func<RoutingQueryResult, int> getChildIndex = result => !IsNetwork(result) ? GetFirstChildIndexFromNormalDevice(result) : 0;
            while (depth-- > 0)
            {
                // Stops early and returns what has been unwrapped so far when a level has no
                // children or the chosen child has no Nested list.
                if (!queryResult.Nested.Any() || queryResult.Nested[getChildIndex(queryResult)].Nested == null)
                {
                    return queryResult;
                }

                // Replaces Nested on the passed result itself, so the same object now stands for
                // the deeper level while keeping its own address.
                queryResult.Nested = queryResult.Nested[getChildIndex(queryResult)].Nested;
            }

            return queryResult;
        }

        /// <summary>
        /// For devices that are cards in a network like Cat*RE stack card or VtlSingle (our name), we need to remove the crystal device and just discover its network.
        /// </summary>
        private static bool TryGetNestingDepth(RoutingQueryResult queryResult, out int depth)
        {
            PriroraAssert.Assert(queryResult != null);

            depth = 0;
            // Counts single-child levels and single-chain rings as wrappers; the first level with
            // several children in any other arrangement ends the walk.
            while (queryResult.HasAnyNested)
            {
                // Networks always follow their first child; other devices follow the child with
                // the most children.
                Func<RoutingQueryResult, int> getFirstChildIndexFromNormalDevice = !IsNetwork(queryResult) ? (Func<RoutingQueryResult, int>)GetFirstChildIndexFromNormalDevice : result => 0;
                RoutingQueryResult resultWithNestedItems = queryResult.Nested[getFirstChildIndexFromNormalDevice(queryResult)];
                if (queryResult.Nested.Count == 1)
                {
                    ++depth;
                    queryResult = resultWithNestedItems;
                }
                else if (queryResult.ArrangementOfNested == IODevice.Arrangement.SingleChainRing)
                {
                    ++depth;
                    queryResult = resultWithNestedItems;
                }
                else
                {
                    // A real branching level was found, so the caller should build a branch; depth
                    // may still be 0 when the top level itself branches.
                    return true;
                }
            }

            // Running out of nested results means the chain never branched, so the result is
            // treated as a leaf.
            return false;
        }

        private static int GetFirstChildIndexFromNormalDevice(RoutingQueryResult queryResult)
        {
            RoutingQueryResult resultWithNestedItems = queryResult;
            // A network's children hold equal counts, so its first child is taken, as for a network
            // level in TryGetNestingDepth; the result's own Nested is left as it is.
            if (IsNetwork(resultWithNestedItems) && resultWithNestedItems.Nested.Any())
            {
                return 0;
            }

            return GetIndexOfMostNested(resultWithNestedItems.Nested);
        }

        private static int GetIndexOfMostNested(IEnumerable<RoutingQueryResult> results)
        {
            RoutingQueryResult[] array = results.ToArray();
            int num = 0;
            int num2 = 0;
            for (int i = 0; i < array.Length; i++)
            {
                // Strictly greater keeps the earliest of tied children, so counts 2, 5, 5 give
                // index 1; an empty or all-zero list gives 0.
                if (array[i].Nested.Count > num2)
                {
                    num2 = array[i].Nested.Count;
                    num = i;
                }
            }

            return num;
        }

        /// <summary>
        /// If all of the device IDs are the same then the nested devices are a network.
        /// </summary>
        private static bool IsNetwork(RoutingQueryResult queryResult)
        {
            // True when every child has the same number of children; an empty Nested gives a
            // distinct count of zero and so counts as not a network.
            return queryResult.Nested.Select(nested => nested.Nested.Count).Distinct().Count() == 1;
        }

        #endregion

        #endregion
    }
}
