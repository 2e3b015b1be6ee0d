/*
 * Holds a grid of XY routing destinations, indexed first by column and then by row, and keeps
 * route requests and header highlights consistent across that grid. A built grid arrives through
 * the XY overload of ReduceTemplateAndDeleteImage, which stores it and then raises
 * BuiltQueryResults. Handlers attached to the cells then toggle requests within one row, or
 * highlight the cells that lead to a chosen cell. Request state lives in each cell's
 * RoutingQueryResult, so clearing pending routes just resets every cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public class QueryResultsXyRoutingViewModel : QueryResultsViewModel
    {
        /// <summary>
        /// The outer list holds columns and the inner list holds rows, so QueryResults[c][r] is the
        /// cell at column c, row r. SetHighlightedColumn and the row lookups in
        /// ToggleChangeRequested depend on this order.
        /// </summary>
        List<List<XyRoutingDestination>> queryResults;
        
        /// <summary>
        /// Fixes the base IO style to SignalsRouting for this grid.
        /// </summary>
        public QueryResultsXyRoutingViewModel() : base(RoutingAssignerArgs.IoStyle.SignalsRouting)
        {
        }
        
        public List<List<XyRoutingDestination>> QueryResults
        {
            get { return queryResults; }
            set { queryResults = value; }
        }
        
        public event EventHandler BuiltQueryResults;

        /// <summary>
        /// The sender must be an XyRoutingDestination; any other sender is ignored. For a matching
        /// sender, ToggleChangeRequested re-evaluates that sender's row.
        /// </summary>
        internal void SortCommandAndDeleteImage(object sender, EventArgs e)
        {
            var routingDestination = sender as XyRoutingDestination;

            if (routingDestination == null)
                return;

            ToggleChangeRequested(routingDestination);
        }

        /// <summary>
        /// Passes the sender's column, row and IsSelected to SplitTextFileAndDeleteImage, so the
        /// cells leading to that destination follow its selection.
        /// </summary>
        internal void ListRegistryAndDeleteImage(object sender, EventArgs e)
        {
            var routingDestination = sender as XyRoutingDestination;

            if (routingDestination == null)
                return;

            SplitTextFileAndDeleteImage(routingDestination.ColumnAddress, routingDestination.RowAddress, routingDestination.IsSelected);
        }

        void OnBuiltQueryResults()
        {
            BuiltQueryResults?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Works on one row: it takes the cell at the selected row from every column and treats the
        /// first already routed cell as the row's current route. Example: column 0 is routed and
        /// column 2 is clicked. Column 0 is flagged to be unmade, all requests are cleared, and
        /// column 2 becomes requested. Clicking column 2 again sets each request to its flag, so
        /// column 0 becomes requested and column 2 does not, and all flags are cleared.
        /// </summary>
        void ToggleChangeRequested(XyRoutingDestination selectedDestination)
        {
            var updatedDestinations = QueryResults
                .Select(x => x[selectedDestination.RowAddress])
                .ToArray();

            var globalDestination = updatedDestinations
                .FirstOrDefault(x => x.RoutingQueryResult.SubjectIsRouted);

            if (selectedDestination.IsChangeRequested || selectedDestination.RouteWillBeUnmadeByNewRoute)
            {
                updatedDestinations
                    .ForEach(x => x.TrySetChangeRequested(x.RouteWillBeUnmadeByNewRoute));

                updatedDestinations
                    .ForEach(x => x.RouteWillBeUnmadeByNewRoute = false);

                if (globalDestination == selectedDestination)
                    globalDestination.TrySetChangeRequested(false);
            }
            else
            {
                // Another destination that is already routed will be unmade by the new request
                if (globalDestination != null && globalDestination != selectedDestination)
                    globalDestination.RouteWillBeUnmadeByNewRoute = true;

                // Turn off change requested everywhere
                updatedDestinations
                    .ForEach(x => x.TrySetChangeRequested(false));

                // Turn off or turn on the current destination change request
                selectedDestination.TrySetChangeRequested(!selectedDestination.RouteWillBeUnmadeByNewRoute);
            }
        }

        /// <summary>
        /// Walks down through the first child at each level until it reaches a result with exactly
        /// collectionSize children, then returns those children's display names, evaluated lazily.
        /// Example: with collectionSize 4 and a root whose one child has four children, the loop
        /// steps down once and yields four names. If a childless level is reached first, the result
        /// is empty.
        /// </summary>
        public static IEnumerable<string> FindDisplayNames(RoutingQueryResult routingQueryResult, int collectionSize)
        {
            PriroraAssert.Assert(routingQueryResult != null);
            PriroraAssert.Assert(routingQueryResult.Nested != null);

            while (routingQueryResult.Nested.Count != collectionSize)
            {
                if (routingQueryResult.Nested.Any())
                {
                    routingQueryResult = routingQueryResult.Nested
                        .First();
                }
                else
                {
                    return new string[] { };
                }
            }
            return routingQueryResult.Nested
                .Select(x => x.DisplayName);
        }

        public void ClearPendingRoutes()
        {
            ListOptionsAndDeleteImage();
        }

        /// <summary>
        /// Negative addresses are ignored. Otherwise every cell in that column gets the header
        /// highlight flag.
        /// </summary>
        public void SetHighlightedColumn(int columnAddress, bool highlighted)
        {
            if (QueryResults == null || columnAddress < 0)
                return;

            QueryResults[columnAddress]
                .ForEach(x => x.ColumnIsSelected = highlighted);
        }

        /// <summary>
        /// Sets the row highlight on the cell at rowAddress in every column.
        /// </summary>
        public void SetHighlightedRow(int rowAddress, bool highlighted)
        {
            if (QueryResults == null)
                return;
            QueryResults
                .Select(x => x[rowAddress])
                .ForEach(x => x.RowIsSelected = highlighted);
        }

        /// <summary>
        /// Highlights the path to one cell. Cells in its column with a smaller row address get
        /// ColumnIsSelected, and cells in its row with a smaller column address get RowIsSelected,
        /// both set to isSelected; the cell itself is left unchanged. Out-of-range columns, and
        /// rows beyond the first column's length, return early.
        /// </summary>
        internal void SplitTextFileAndDeleteImage(int columnAddress, int rowAddress, bool isSelected)
        {
            if (columnAddress < 0 || QueryResults.Count <= columnAddress)
                return;

            if (QueryResults.Count > 0 && QueryResults[0].Count <= rowAddress)
                return;

            QueryResults[columnAddress]
                .Where(x => x.RowAddress < rowAddress)
                .ForEach(x => x.ColumnIsSelected = isSelected);

            QueryResults
                .Select(x => x[rowAddress])
                .Where(x => x.ColumnAddress < columnAddress)
                .ForEach(x => x.RowIsSelected = isSelected);
        }

        internal override void ExtractDockingPaneAndDeleteImage(bool distinct = false)
        {
        }

        internal override void ProcessComponentAndDeleteImage()
        {
        }

        internal override void ReduceTemplateAndDeleteImage(List<List<RoutingQueryResultViewModel>> results)
        {
        }

        /// <summary>
        /// Stores the new grid before raising BuiltQueryResults, so subscribers already see the new
        /// QueryResults.
        /// </summary>
        internal void ReduceTemplateAndDeleteImage(List<List<XyRoutingDestination>> results)
        {
            QueryResults = results;
            OnBuiltQueryResults();
        }

        /// <summary>
        /// Clears the request and the to-be-unmade flag on each cell, skipping null columns and
        /// null cells; a null grid does nothing. ClearPendingRoutes goes through this method.
        /// </summary>
        internal override void ListOptionsAndDeleteImage()
        {
            if (QueryResults == null)
                return;
            foreach (var destinations in QueryResults.WhereNotNull())
            {
                foreach (var destination in destinations.WhereNotNull())
                {
                    destination.TrySetChangeRequested(false);
                    destination.RouteWillBeUnmadeByNewRoute = false;
                }
            }
        }

        internal override void ReduceFileAndDeleteImage(object sender, BoolValueEventArgs e)
        {
        }
    }
}
