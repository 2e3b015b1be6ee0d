using System.Collections.Generic;

namespace PRIRORA.IONet.Querying
{
    /// <summary>
    /// What a routing query is filtered by: its subjects, and the query filters that parts register
    /// for every query. (Written for the build: 181 registers its SDP/RTP filter.)
    /// </summary>
    public sealed class QueryFilters
    {
        private static readonly List<IProvidesQueryFilter> registeredQueryFilters = new List<IProvidesQueryFilter>();

        public QueryFilters(QuerySubjects querySubjects)
        {
            QuerySubjects = querySubjects;
        }

        public QuerySubjects QuerySubjects { get; }

        /// <summary>Adds a filter that every later query consults.</summary>
        public static void RegisterQueryFilter(IProvidesQueryFilter queryFilter)
        {
            lock (registeredQueryFilters)
            {
                registeredQueryFilters.Add(queryFilter);
            }
        }
    }
}
