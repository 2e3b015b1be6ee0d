/*
 * Turns a routing query result into either a branch or a leaf view model for routable domains.
 * Build first checks two fixed addresses. It then walks down single-child or signal-processor
 * levels with TryResolveToParentWithSingleChild, and if that walk meets a node with several
 * children, ResolveTreeNode collapses those levels and a branch view model is made. Otherwise a
 * leaf view model is made, with an AddressingScope of termination addresses gathered differently
 * for signal-switcher, IO and other addresses. The walk and the collapse pick children the same
 * way, through HasOnlyOneChildLevel and SelectResultWithGreaterLevels.
 */
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Routing.ViewModels.XyRouting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Routing.ViewModels
{
    /// <summary>Creates ViewModel instances for routable domains.</summary>
    internal static class XyRoutableDomainsViewModelFactory
    {
        /// <summary>
        /// Only the signal-switcher warning in Build writes to this trace source.
        /// </summary>
        private static readonly SeverityTraceSource LoggerStatic = new SeverityTraceSource($"{nameof(XyRoutableDomainsViewModelFactory)}", SourceLevels.Information);

        #region Build a ViewModel from a RoutingQueryResult object

        /// <summary>Get an instance.</summary>
        /// <param name="queryResult">A <see cref="RoutingQueryResult"/> instance.</param>
        /// <param name="domainsViewModel">The <see cref="RoutingQueryResult"/> holding all domains.</param>
        /// <returns><see cref="XyRoutableDomainsLeafViewModel"/> or
        /// <see cref="XyRoutableDomainsBranchViewModel"/>.</returns>
        public static XyRoutableDomainsViewModel Build(RoutingQueryResult queryResult,
            RoutingQueryResult domainsViewModel)
        {
            PriroraAssert.Assert(queryResult != null);
            PriroraAssert.Assert(domainsViewModel != null);

            // These two fixed addresses get a branch view model before any tree walking.
            if (queryResult.Address.Equals(Helpers.GetBlacklightVtlAddress())
                || queryResult.Address.Equals(Helpers.GetSignalSwitcherAddress()))
            {
                return new XyRoutableDomainsBranchViewModel(queryResult, domainsViewModel);
            }

            int startLevelsToSkip;
            // Example: root has one child A, and A has children B and C under a
            // non-signal-processor arrangement; the walk returns true with one level, and
            // ResolveTreeNode sets root.Nested to [B, C].
            if (queryResult.TryResolveToParentWithSingleChild(out startLevelsToSkip))
            {
                // Zero levels means the node itself already has several children and is used
                // unchanged.
                if (startLevelsToSkip > 0)
                    queryResult = ResolveTreeNode(queryResult, startLevelsToSkip);

                return new XyRoutableDomainsBranchViewModel(queryResult, domainsViewModel);
            }

            if (Helpers.GetSignalSwitcherAddress().Nests(queryResult.Address))
            {
                Address[] sources;
                // A slot's sources are the grandchildren under its first child; an IO's sources
                // are its direct children.
                if (queryResult.Address.IsSlot)
                    sources =
                        queryResult.Nested[0].Nested.Select(qr => qr.Address).ToArray();
                else if (queryResult.Address.IsIO) sources = queryResult.Nested.Select(qr => qr.Address).ToArray();
                else
                {
                    LoggerStatic.TraceEvent(TraceEventType.Warning, 0, "Could not build an AddressingScope for SignalSwitcher.");
                    // An empty scope is still built, so a leaf view model is returned even here.
                    sources = new Address[0];
                }

                AddressingScope termination = AddressingScope.Build(sources);
                return new XyRoutableDomainsLeafViewModel(queryResult, termination);
            }

            if (queryResult.Address.IsIO)
            {
                // For an IO the terminations come from the whole domains tree, not from
                // queryResult: the most nested visible components with the same host, sub-host and
                // IO index.
                AddressingScope termination = AddressingScope.Build(domainsViewModel.Nested.GetMostNestedChildren(q => q.Nested)
                    .Where(q => q.Address.Host.Equals(queryResult.Address.Host)
                                && q.Address.SubHost.Equals(queryResult.Address.SubHost)
                                && q.Address.IOIndex.Equals(queryResult.Address.IOIndex)
                                && q.Address.IsComponent)
                    .Where(q => q.IsHidden == false)
                    .Select(qr => qr.Address).ToArray());
                return new XyRoutableDomainsLeafViewModel(queryResult, termination);
            }

            {
                // In the remaining case, every visible component found anywhere below queryResult
                // becomes a termination.
                AddressingScope termination = AddressingScope.Build(queryResult.Nested.DeepTraverseChildToParent(q => q.Nested)
                    .Where(q => q.Address.IsComponent)
                    .Where(q => q.IsHidden == false).Select(qr => qr.Address).ToArray());
                return new XyRoutableDomainsLeafViewModel(queryResult, termination);
            }
        }

        private static RoutingQueryResult ResolveTreeNode(RoutingQueryResult moreNestedResult, int levels)
        {
            PriroraAssert.Assert(moreNestedResult != null);
            PriroraAssert.Assert(moreNestedResult.Nested != null);

            Func<RoutingQueryResult, int> resultIndex = s => HasOnlyOneChildLevel(s) ? 0 : SelectResultWithGreaterLevels(s);

            // Each pass sets moreNestedResult.Nested to the chosen child's Nested, so the same
            // instance is returned with the intermediate levels removed; the loop stops early if
            // there are no children or the chosen child's Nested is null.
            for (var i = 0; i < levels; i++)
                if (!moreNestedResult.Nested.Any() || moreNestedResult.Nested[resultIndex(moreNestedResult)].Nested == null)
                    break;
                else moreNestedResult.Nested = moreNestedResult.Nested[resultIndex(moreNestedResult)].Nested;

            return moreNestedResult;
        }

        private static bool TryResolveToParentWithSingleChild(this RoutingQueryResult queryResult, out int levels)
        {
            PriroraAssert.Assert(queryResult != null);
            levels = 0;

            // The loop reassigns only the local reference, so the caller's queryResult is not
            // moved by the walk.
            while (queryResult.HasAnyNested)
            {
                Func<RoutingQueryResult, int> resultIndex;
                if (HasOnlyOneChildLevel(queryResult)) resultIndex = s => 0;
                else resultIndex = SelectResultWithGreaterLevels;

                RoutingQueryResult childViewModel = queryResult.Nested[resultIndex(queryResult)];

                // A single child, or a signal-processor arrangement, counts as one level to skip
                // and the walk descends into the chosen child.
                if (queryResult.Nested.Count == 1)
                {
                    ++levels;
                    queryResult = childViewModel;
                }
                else if (queryResult.ArrangementOfNested == IODevice.Arrangement.SignalProcessor)
                {
                    ++levels;
                    queryResult = childViewModel;
                }
                else return true;
            }

            // Reaching a node with no children before any multi-child node yields false, so Build
            // goes on to make a leaf view model.
            return false;
        }

        private static int SelectResultWithGreaterLevels(RoutingQueryResult resultToExamine)
        {
            RoutingQueryResult result = resultToExamine;

            // When all children have equal child counts, the first child is chosen.
            if (HasOnlyOneChildLevel(result) && result.Nested.Any()) return 0;

            return SelectIndexOfViewModelWithInputAdapterChildren(result.Nested);
        }

        private static int SelectIndexOfViewModelWithInputAdapterChildren(IEnumerable<RoutingQueryResult> results)
        {
            RoutingQueryResult[] resultsArray = results.ToArray();

            var indexOfResult = 0;
            var nestedCount = 0;
            var i = 0;

            // Strict greater-than keeps the first index on ties: child counts [2, 5, 5] give index
            // 1, and an empty sequence gives 0.
            for (; i < resultsArray.Length; i++)
                if (resultsArray[i].Nested.Count > nestedCount)
                {
                    nestedCount = resultsArray[i].Nested.Count;
                    indexOfResult = i;
                }

            return indexOfResult;
        }

        private static bool HasOnlyOneChildLevel(RoutingQueryResult routingResult)
        {
            // True only when every child has the same number of children: counts [3, 3] give true,
            // [3, 4] give false, and no children give false because Distinct yields nothing.
            return routingResult.Nested.Select(vm => vm.Nested.Count).Distinct().Count() == 1;
        }

        #endregion Build a ViewModel from a RoutingQueryResult object
    }
}
