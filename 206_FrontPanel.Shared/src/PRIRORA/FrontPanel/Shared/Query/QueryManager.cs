using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.Query
{
    /// <summary>
    /// The console's query: the path being queried (if any) and the events that tell the query function groups and
    /// the tiles a query started, a result arrived or the query ended. Its "QueryManager.QueryState" function
    /// (Control) is lit while a query is active; the main screen's follow switches change over on it. Its other
    /// functions: "QueryManager.QueryState.Bay", the same state at each bay of the tile bay group (026 builds it at
    /// regularity 2, Automatic); "QueryManager.Query.CurrentShowMode" (Global), the show mode of the query in progress;
    /// "QueryManager.QueriedPathLabelFunc" (Button), the queried path's label; "QueryManager.ClearQuery" (Surface), a
    /// switch that ends the query.
    /// </summary>
    public class QueryManager : IHandlesQueryEvents, IUsesQueryFunctions
    {
        private readonly object queryLock = new object();
        private readonly ReadonlyLedAssignerFunction queryState = new ReadonlyLedAssignerFunction(new FunctionId("QueryManager.QueryState", AssignerRegularity.Control, 0, 0));
        private readonly ReadonlyLedAssignerFunction[] bayQueryStates = AssignerRegularityHelper.AllRegulars(AssignerRegularity.Automatic)
            .Select(bay => new ReadonlyLedAssignerFunction(new FunctionId("QueryManager.QueryState.Bay", AssignerRegularity.Automatic, bay, 0))).ToArray();
        private readonly ReadonlyEnumAssignerFunction<GraphicsAssignerLib.ShowMode> currentShowMode = new ReadonlyEnumAssignerFunction<GraphicsAssignerLib.ShowMode>("QueryManager.Query.CurrentShowMode", AssignerRegularity.Global, 0, 0, GraphicsAssignerLib.ShowMode.Fader);
        private readonly ReadonlyStringAssignerFunction queriedPathLabel = new ReadonlyStringAssignerFunction("QueryManager.QueriedPathLabelFunc", AssignerRegularity.Button, 0, 0, string.Empty);
        private readonly EventAssignerControl queriedPathLabelControl = new EventAssignerControl("QueryManager.QueriedPathLabel", AssignerRegularity.Button, 0, 0);
        private OnQueryInfo currentQuery;
        private QueryResult lastResult;

        public event OnQuery OnQueryEvent;
        public event OnQueryResult OnQueryResultEvent;
        public event OnUnQuery OnUnQueryEvent;

        public QueryManager()
        {
            new EventTriggerSwitchAssignerFunction("QueryManager.ClearQuery", AssignerRegularity.Surface, 0, 0, new[] { "Clear", "Clear Query" }, Unquery);
            // The queried path's label reaches it as a name display or as text.
            queriedPathLabelControl.DisplayChanged += (sender, e) => queriedPathLabel.SendValue((e as NameDisplayValueEventArgs)?.LongName ?? (e as TextValueEventArgs)?.TxtValue);
        }

        /// <summary>The query in progress; null when nothing is queried.</summary>
        public OnQueryInfo CurrentQuery
        {
            get { lock (queryLock) return currentQuery; }
        }

        /// <summary>Starts (or updates) the query of a path.</summary>
        public void Query(OnQueryInfo queryInfo)
        {
            lock (queryLock)
            {
                currentQuery = queryInfo;
            }
            currentShowMode.SendEnumValueToDisplays(queryInfo.ShowMode);
            AssignerLib.Assigner.TheAssigner.AssignById(queriedPathLabelControl, new FunctionId("PathLabel", queryInfo.QueriedPath.Regularity, queryInfo.QueriedPath.Regular, 0), AssignerFunctionLocation.Pafl);
            queryState.SendLedStatusToDisplays(LedStatus.On);
            foreach (var bayQueryState in bayQueryStates) bayQueryState.SendLedStatusToDisplays(LedStatus.On);
            OnQueryEvent?.Invoke(queryInfo);
        }

        /// <summary>Passes on a result of the query in progress; a result with no query in progress is dropped.</summary>
        public void AddQueryResult(QueryResult queryResult)
        {
            if (CurrentQuery != null)
            {
                lock (queryLock) lastResult = queryResult;
                OnQueryResultEvent?.Invoke(queryResult);
            }
        }

        /// <summary>Ends the query in progress; nothing happens when nothing is queried.</summary>
        public void Unquery()
        {
            lock (queryLock)
            {
                if (currentQuery == null)
                {
                    return;
                }
                currentQuery = null;
                lastResult = null;
            }
            queryState.SendLedStatusToDisplays(LedStatus.Off);
            foreach (var bayQueryState in bayQueryStates) bayQueryState.SendLedStatusToDisplays(LedStatus.Off);
            OnUnQueryEvent?.Invoke();
        }

        /// <summary>
        /// The layer manager's (092) refresh of the query layer (as the layers change): the query in progress is told
        /// again; nothing happens when nothing is queried.
        /// </summary>
        public void RefreshQueryLayer()
        {
            var query = CurrentQuery;
            if (query != null)
            {
                OnQueryEvent?.Invoke(query);
            }
        }

        /// <summary>
        /// The select switch manager's (092) query route: the select switch function of the path routed into the
        /// queried path at the given position of the last result; no function when there is none.
        /// </summary>
        public NetworkFunctionId GetMappedQueryRouteIn(AssignerRegularity regularity, int regular)
        {
            QueryResult result;
            lock (queryLock)
            {
                result = lastResult;
            }
            if (result?.RoutedPathsIn != null && result.RoutedPathsIn.TryGetValue(regular, out var path))
            {
                return new NetworkFunctionId("StripFunctions.SelectSwitch", path.Regularity, path.Regular, 0, AssignerFunctionLocation.Local);
            }
            return new NetworkFunctionId(CommonFunctionIds.NoFunctionId, AssignerFunctionLocation.Assigner);
        }
    }
}
