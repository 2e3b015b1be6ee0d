using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.Query
{
    #region Query Events

    /// <summary>
    /// Event fired when querying items
    /// </summary>
    /// <param name="queryInfo">info for query</param>
    public delegate void OnQuery(OnQueryInfo queryInfo);

    /// <summary>
    /// Event fired when a query response item has been added
    /// </summary>
    /// <param name="queryResult">new query result</param>
    public delegate void OnQueryResult(QueryResult queryResult);

    /// <summary>
    /// Event fired when unquerying items
    /// </summary>
    public delegate void OnUnQuery();
    #endregion

    #region IUsesQueryFunctions interface
    // Interface class to tell class is supports the Query/Querying model
    public interface IUsesQueryFunctions
    {
        /// <summary>
        /// Causes the Query layer to be refreshed
        /// </summary>
        void RefreshQueryLayer();


        /// <summary>
        /// Stop querying 
        /// </summary>
        void Unquery();
        

        /// <summary>
        /// Returns the Query route mapped to the passed regularity, and functionID
        /// </summary>
        /// <param name="regularity">Regularity of function/control</param>
        /// <param name="regular">regular of function/control (only valid when regularity != index!)</param>
        /// <returns>the mapped query route</returns>
        NetworkFunctionId GetMappedQueryRouteIn(AssignerRegularity regularity, int regular);
    }

    /// <summary>
    /// Implemented by sources of query lifecycle events: start of a query, each result as it
    /// arrives, and the end of querying.
    /// </summary>
    public interface IHandlesQueryEvents
    {
        event OnQuery OnQueryEvent;
        event OnQueryResult OnQueryResultEvent;
        event OnUnQuery OnUnQueryEvent;
    }

    #endregion
}
