namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
    using System.Collections.Generic;
    using PRIRORA.IONet.Domains;
    using PRIRORA.Routing.Remote.Querying;

    /// <summary>
    /// Storage for updating query results.  Allows a query coordinator to update its results collection
    /// </summary>
    public interface IProvidesResultsCache : IEnumerable<RoutingQueryResult>
    {
        /// <summary>
        /// Each method returns the results changed for the subject domain by one route event.
        /// </summary>
        IEnumerable<RoutingQueryResult> UpdateResultsForSubjectRoute(Route route, Domain subjectDomain);

        IEnumerable<RoutingQueryResult> UpdateResultsForNonSubjectRoute(Route route, Domain subjectDomain);

        IEnumerable<RoutingQueryResult> UpdateDomainsUnroutedFromSubject(Route route, Domain subjectDomain);

        IEnumerable<RoutingQueryResult> UpdateDomainsUnroutedFromNonSubject(Route route, Domain subjectDomain);
    }
}
