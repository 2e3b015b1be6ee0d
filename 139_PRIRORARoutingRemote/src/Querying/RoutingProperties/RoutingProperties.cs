using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.Routing.Remote.Querying.RoutingProperties
{
    /// <summary>
    /// What a routing query needs to work out which routing actions are open: the subjects, the
    /// results selected among the query results, and (optionally) all the results in the order a
    /// Make All spreads over them.
    /// </summary>
    sealed class RoutingPropertiesParams
    {
        public RoutingPropertiesParams(IProvidesSubjects subjectsProvider, RoutingQueryResult[] queryResults,
            IEnumerable<RoutingQueryResult> exhaustiveResults = null)
        {
            SubjectsProvider = subjectsProvider;
            QueryResults = queryResults;
            ExhaustiveResults = exhaustiveResults;
        }

        public IProvidesSubjects SubjectsProvider { get; }
        public RoutingQueryResult[] QueryResults { get; }
        public IEnumerable<RoutingQueryResult> ExhaustiveResults { get; }
    }

    /// <summary>
    /// The routing actions open for the subjects and the selected query results, worked out once
    /// on construction.
    /// </summary>
    abstract class RoutingProperties
    {
        protected readonly IProvidesSubjects m_subjectsProvider;
        protected readonly RoutingQueryResult[] m_queryResults;
        protected readonly IEnumerable<RoutingQueryResult> m_exhaustiveResults;

        protected RoutingProperties(RoutingPropertiesParams @params)
        {
            m_subjectsProvider = @params.SubjectsProvider;
            m_queryResults = @params.QueryResults;
            m_exhaustiveResults = @params.ExhaustiveResults;

            RefreshProperties();
            DestinationCanBeUnmade = DetermineDestinationCanBeUnmade();
            AllDestinationsCanBeUnmade = DetermineAllDestinationsCanBeUnmade();
        }

        public bool RoutesCanBeMade { get; protected set; }
        public bool RoutesCanBeUnmadeToSubjects { get; protected set; }
        public bool RoutesCanBeReplaced { get; protected set; }
        public bool RoutesCanBeMadeExhaustively { get; protected set; }
        public bool RoutesCanBeReplacedExhaustively { get; protected set; }
        public bool DestinationCanBeUnmade { get; }
        public bool AllDestinationsCanBeUnmade { get; }

        /// <summary>Sets the make, unmake and replace properties.</summary>
        protected abstract void RefreshProperties();

        /// <summary>Whether the destination side has a route to unmake.</summary>
        protected virtual bool DetermineDestinationCanBeUnmade()
        {
            return m_subjectsProvider.SubjectsAreDests()
                ? m_subjectsProvider.SubjectsAreRouted
                : m_queryResults.Any(queryResult => queryResult.AnyIsRouted);
        }

        /// <summary>Whether the destinations, all of them, have routes to unmake.</summary>
        protected virtual bool DetermineAllDestinationsCanBeUnmade()
        {
            return DetermineDestinationCanBeUnmade();
        }

        /// <summary>Whether the subject is routed to any of the selected results that are components.</summary>
        protected bool IsSubjectRoutedToResult()
        {
            return m_queryResults.GetComponentResults().Any(queryResult => queryResult.SubjectIsRouted);
        }

        protected bool AreSubjectsSingleComponent() => m_subjectsProvider.SubjectCollection.TotalComponentCount == 1;

        protected bool AreSubjectsAtleastSingleComponent() => m_subjectsProvider.SubjectCollection.TotalComponentCount >= 1;

        protected bool AreResultsSingleComponent() => m_queryResults.GetComponentResults().Count == 1;

        protected bool AreResultsAtleastSingleComponent() => m_queryResults.GetComponentResults().Count >= 1;

        protected void TraceAllRoutingProperties(SeverityTraceSource trace, TraceEventType eventType)
        {
            trace.TraceEvent(eventType, 0,
                $"'RoutesCanBeMade': {RoutesCanBeMade}, 'RoutesCanBeUnmadeToSubjects': {RoutesCanBeUnmadeToSubjects}, " +
                $"'RoutesCanBeReplaced': {RoutesCanBeReplaced}, 'RoutesCanBeMadeExhaustively': {RoutesCanBeMadeExhaustively}, " +
                $"'RoutesCanBeReplacedExhaustively': {RoutesCanBeReplacedExhaustively}.");
        }
    }
}
