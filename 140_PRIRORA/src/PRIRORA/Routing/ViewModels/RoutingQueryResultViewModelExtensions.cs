using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// The routing query results as the routing menus list them: their view models, and the
    /// lists of view models kept in step with the results a query service sends.
    /// </summary>
    public static class RoutingQueryResultViewModelExtensions
    {
        /// <summary>
        /// A view model for each result, in their order.
        /// </summary>
        public static IEnumerable<RoutingQueryResultViewModel> BuildViewModels(this IEnumerable<RoutingQueryResult> queryResults)
        {
            return queryResults.Select(queryResult => new RoutingQueryResultViewModel(queryResult));
        }

        /// <summary>
        /// The most nested result each view model wraps.
        /// </summary>
        public static IEnumerable<RoutingQueryResult> MostNestedWrappedQueryResults(this IEnumerable<RoutingQueryResultViewModel> viewModels)
        {
            return viewModels.Select(viewModel => viewModel.MostNestedWrappedQueryResult);
        }

        /// <summary>
        /// Refreshes, from <paramref name="domain"/>, the view model of the route that ends at
        /// <paramref name="mostNested"/>, or adds one for it when the list has none. Returns the
        /// view model added; null when an existing one was refreshed.
        /// </summary>
        public static RoutingQueryResultViewModel RefreshOrAddDomain(this ObservableCollection<RoutingQueryResultViewModel> viewModels,
            RoutingQueryResult domain, RoutingQueryResult mostNested)
        {
            var existing = viewModels.FirstOrDefault(viewModel => viewModel.LeastNestedWrappedQueryResult.Address == domain.Address
                                                                  && RouteEnd(viewModel.LeastNestedWrappedQueryResult) == mostNested.Address);
            if (existing != null)
            {
                existing.UpdateWrappedQueryResult(domain);
                return null;
            }
            var added = new RoutingQueryResultViewModel(domain);
            viewModels.Add(added);
            return added;
        }

        /// <summary>
        /// Removes the view models of the routes of the domains.
        /// </summary>
        public static void RemoveDomains(this ObservableCollection<RoutingQueryResultViewModel> viewModels, IEnumerable<RoutingQueryResult> domains)
        {
            foreach (var domain in domains)
            {
                var end = RouteEnd(domain);
                foreach (var removed in viewModels.Where(viewModel => RouteEnd(viewModel.LeastNestedWrappedQueryResult) == end).ToArray())
                {
                    viewModels.Remove(removed);
                }
            }
        }

        /// <summary>
        /// The view models, from the root level down, that lead to the one whose most nested
        /// result is at <paramref name="address"/>; none when it is not among them.
        /// </summary>
        public static IEnumerable<RoutingQueryResultViewModel> FindLineageInResults(this IEnumerable<RoutingQueryResultViewModel> rootResults, Address address)
        {
            var lineage = new List<RoutingQueryResultViewModel>();
            var level = rootResults;
            while (level != null)
            {
                var onTheWay = level.FirstOrDefault(viewModel => viewModel.MostNestedWrappedQueryResult.Address.EqualsOrNests(address));
                if (onTheWay == null)
                {
                    return Enumerable.Empty<RoutingQueryResultViewModel>();
                }
                lineage.Add(onTheWay);
                if (onTheWay.MostNestedWrappedQueryResult.Address == address)
                {
                    return lineage;
                }
                level = onTheWay.ChildDomains;
            }
            return Enumerable.Empty<RoutingQueryResultViewModel>();
        }

        /// <summary>
        /// The result of the list to go on from: the first selected one, else the first shown one
        /// that the subject is routed to or routed below; null when there is none.
        /// </summary>
        public static RoutingQueryResultViewModel FindNextFocused(this IEnumerable<RoutingQueryResultViewModel> results, TraceSource trace)
        {
            var focused = results.FirstOrDefault(result => result.IsSelected)
                          ?? results.FirstOrDefault(result => !result.IsHidden
                                                              && (result.SubjectIsRouted
                                                                  || result.MostNestedWrappedQueryResult.SubjectIsRoutedToAnyDescendants()));
            trace.TraceEvent(TraceEventType.Verbose, 0, "FindNextFocused: {0}", focused?.ToString() ?? "none");
            return focused;
        }

        /// <summary>
        /// Where the route of a (linear) result ends: its most nested result's address, or its own
        /// when it branches.
        /// </summary>
        private static Address RouteEnd(RoutingQueryResult result)
        {
            return (result.GetMostNestedFromLinearTree() ?? result).Address;
        }
    }
}
