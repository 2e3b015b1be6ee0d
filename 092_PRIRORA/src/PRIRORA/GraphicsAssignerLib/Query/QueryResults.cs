/*
 * Carries the results of a routing query. OnQueryInfo is a read-only snapshot of what was queried
 * and how it is shown, and QueryResult holds the queried path with the paths routed into and out
 * of it. Both only store and expose the values given to their constructors, adding flags and a
 * total derived from them, and QueryResult can print itself to the console.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Query
{
    public class OnQueryInfo
    {
        /// <summary>
        /// Null when the query gives no tile or bay regular; the getters return the value
        /// unchanged.
        /// </summary>
        private readonly int? queriedTileId;
        private readonly int? queriedBayRegular;

        private readonly QueryMode queryMode;
        private readonly ShowMode showMode;


        private readonly bool isQueryUpdate;
        private readonly bool isQueryFromMasterTile;
        private readonly RegularAndRegularity queriedPath;

        public OnQueryInfo(int? queriedTileId, int? queriedBayRegular, bool isQueryUpdate, QueryMode queryMode, ShowMode showMode, RegularAndRegularity queriedPath, bool isQueryFromMasterTile)
        {
            this.queriedTileId = queriedTileId;
            this.queriedBayRegular = queriedBayRegular;
            this.queryMode = queryMode;
            this.showMode = showMode;
            this.isQueryUpdate = isQueryUpdate;
            this.queriedPath = queriedPath;
            this.isQueryFromMasterTile = isQueryFromMasterTile;
        }

        public int? QueriedTileId { get { return queriedTileId; } }
        public int? QueriedBayRegular { get { return queriedBayRegular; } }
        public QueryMode QueryMode { get { return queryMode; } }
        public ShowMode ShowMode { get { return showMode; } }
        public bool IsQueryUpdate { get { return isQueryUpdate; } }
        public bool IsQueryFromMasterTile { get { return isQueryFromMasterTile; } }
        public RegularAndRegularity QueriedPath { get { return queriedPath; } }
        /// <summary>
        /// Each of these five flags compares a stored mode with one value, so IsCompressed and
        /// IsExpanded are never both true, and at most one of IsRoutes, IsQuickControls and IsFader
        /// is true.
        /// </summary>
        public bool IsCompressed { get { return QueryMode == QueryMode.Compressed; } }
        public bool IsExpanded { get { return QueryMode == QueryMode.Expanded; } }
        public bool IsRoutes { get { return ShowMode == ShowMode.Routes; } }
        public bool IsQuickControls { get { return ShowMode == ShowMode.Quick; } }
        public bool IsFader { get { return ShowMode == ShowMode.Fader; } }
    }

    public class QueryResult
    {
        private readonly RegularAndRegularity queriedPath;

        private readonly SortedList<int, RegularAndRegularity> routedPathsIn = new SortedList<int, RegularAndRegularity>();
        private readonly SortedList<int, RegularAndRegularity> routedPathsOut = new SortedList<int, RegularAndRegularity>();
        
        /// <summary>
        /// Keeps references to the caller's lists, so changes the caller later makes to them show
        /// through RoutedPathsIn, RoutedPathsOut and TotalRoutes.
        /// </summary>
        public QueryResult(RegularAndRegularity regularIn, SortedList<int, RegularAndRegularity> routedPathsIn, SortedList<int, RegularAndRegularity> routedPathsOut)
        {
            queriedPath = regularIn;
            this.routedPathsIn = routedPathsIn;
            this.routedPathsOut = routedPathsOut;
        }

        public RegularAndRegularity QueriedPath { get { return queriedPath; } }
        public SortedList<int, RegularAndRegularity> RoutedPathsIn { get { return routedPathsIn; } }
        public SortedList<int, RegularAndRegularity> RoutedPathsOut { get { return routedPathsOut; } }

        /// <summary>
        /// Counts both directions: two inputs and three outputs give 5.
        /// </summary>
        public int TotalRoutes { get { return routedPathsIn.Count + routedPathsOut.Count; } }

        /// <summary>
        /// Writes one line for the queried path, then an inputs line and an outputs line, each
        /// headed by its count and listing entries in ascending key order, with every entry
        /// followed by a comma and space, including the last.
        /// </summary>
        public void DebugResult()
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendFormat("  Query Results From {0} {1}", queriedPath.Regularity, queriedPath.Regular);

            sb.AppendFormat("\r\n   Inputs {0}: ", RoutedPathsIn.Count);
            foreach (var item in RoutedPathsIn)
            {
                sb.AppendFormat("{0} {1}, ", item.Value.Regularity, item.Value.Regular);
            }

            sb.AppendFormat("\r\n   Outputs {0}: ", RoutedPathsOut.Count);
            foreach (var item in RoutedPathsOut)
            {
                sb.AppendFormat("{0} {1}, ", item.Value.Regularity, item.Value.Regular);
            }

            System.Console.WriteLine(sb.ToString());
        }
    }
}
