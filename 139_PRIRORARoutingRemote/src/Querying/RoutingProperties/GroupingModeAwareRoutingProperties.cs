/*
 * Works out which route operations are offered for the current subjects and query results, and
 * writes the outcome into the inherited flags such as RoutesCanBeMade, RoutesCanBeReplaced and
 * their exhaustive forms. RefreshProperties runs the checks in a fixed order. The single make test
 * comes first, then the unmake and replace test, then make-all, replace-all and unmake-to-subjects
 * as an else-if chain, so at most one of those three sets its flag. Every check reads the shared
 * m_subjectsProvider and m_queryResults. A result that is not itself a component may be swapped
 * for its first nested component or for the components under a series parent, and most steps write
 * their decisions to one shared trace source.
 */
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.Routing.Remote.Querying.RoutingProperties
{
    using PRIRORA.Routing.Remote.EnumerableExtensions;

    sealed class GroupingModeAwareRoutingProperties : RoutingProperties
    {
        /// <summary>
        /// Shared by all instances; most Determine methods bracket their work with Start and Stop
        /// events here, and their finally blocks make Stop fire on early returns too.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(GroupingModeAwareRoutingProperties));

        GroupingModeAwareRoutingProperties(RoutingPropertiesParams @params)
                : base(@params)
        {
        }

        /// <summary>
        /// The private constructor leaves this factory as the way to create instances, which
        /// callers receive as the base RoutingProperties.
        /// </summary>
        public static RoutingProperties Build(RoutingPropertiesParams @params)
        {
            return new GroupingModeAwareRoutingProperties(@params);
        }

        /// <summary>
        /// Order matters here. RoutesCanBeMade is first set by the single make test and afterwards
        /// can only be raised to true, when make-all succeeds and the options allow unequal source
        /// and destination. RoutesCanBeUnmadeToSubjects, set inside
        /// DetermineRoutesCanBeUnmadeAndReplaced, is overwritten only when both exhaustive tests
        /// fail and the multiple-components option is on.
        /// </summary>
        protected override void RefreshProperties()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(RefreshProperties));

            RoutesCanBeMade = DetermineRoutesCanBeMade();
            // Sets RoutesCanBeUnmadeToSubjects and RoutesCanBeReplaced itself rather than
            // returning a value. It leaves both untouched when AreSubjectsAtleastSingleComponent
            // or AreResultsAtleastSingleComponent fails.
            DetermineRoutesCanBeUnmadeAndReplaced();

            if (DetermineMakeAllAvailability())
            {
                RoutesCanBeMadeExhaustively = true;

                // With this option a make-all case also offers a single make, even when
                // DetermineRoutesCanBeMade rejected it.
                if (Options.Options.CanRouteUnequalSourceAndDestination)
                    RoutesCanBeMade = true;
            }
            else if (DetermineReplaceAllAvailability())
                RoutesCanBeReplacedExhaustively = true;
            else if (Options.Options.CanUnmakeRoutesWhenSubjectHasMultipleComponents)
                RoutesCanBeUnmadeToSubjects = DetermineRoutesCanBeUnmadeToSubjects();

            TraceAllRoutingProperties(s_trace, System.Diagnostics.TraceEventType.Information);

            s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(RefreshProperties));
        }

        /// <summary>
        /// Single make is offered only for exactly one subject component against exactly one query
        /// result. The result must be routable or an effective component parent. When it is not
        /// itself a component, its first nested result, if that is a component, or else the first
        /// component under the series parent, is checked in its place. For example, a series parent
        /// whose children each wrap one routable, unrouted component passes, and that first
        /// component is the one checked.
        /// </summary>
        bool DetermineRoutesCanBeMade()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(DetermineRoutesCanBeMade));

            try
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'Subjects.Subjects.Length': {m_subjectsProvider.SubjectCollection.Count}, 'Subjects.TotalComponentCount': {m_subjectsProvider.SubjectCollection.TotalComponentCount}.");

                if (m_subjectsProvider.SubjectCollection.TotalComponentCount != 1)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not suitable for Make.");
                    return false;
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, $"'m_queryResults.Length': {m_queryResults.Length}.");

                if (m_queryResults.Length != 1)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not suitable for Make.");
                    return false;
                }

                RoutingQueryResult queryResult = m_queryResults[0];

                bool resultEffectiveComponentParent = queryResult.EffectiveComponentParent();
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'queryResult.SubjectIsRoutable': {queryResult.SubjectIsRoutable}, 'resultEffectiveComponentParent': {resultEffectiveComponentParent}.");

                if (!queryResult.SubjectIsRoutable && !resultEffectiveComponentParent)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not suitable for Make.");
                    return false;
                }

                bool queryResultRepresentsAComponent = queryResult.RepresentsAComponent();
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'queryResultRepresentsAComponent': {queryResultRepresentsAComponent}.");

                if (!queryResultRepresentsAComponent)
                {
                    // Nested[0] is read only when HasAnyNested is true, and only the first nested
                    // result is tried.
                    bool queryResultNestedRepresentsAComponent = queryResult.HasAnyNested && queryResult.Nested[0].RepresentsAComponent();
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"'queryResultNestedRepresentsAComponent': {queryResultNestedRepresentsAComponent}.");

                    if (queryResultNestedRepresentsAComponent)
                    {
                        queryResult = queryResult.Nested[0];
                    }
                    else if (resultEffectiveComponentParent)
                    {
                        var effectiveComponents = queryResult.GetEffectiveComponentParentComponents();
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"'effectiveComponents.Length': {effectiveComponents.Length}.");

                        // An empty list leaves queryResult as the original result, which then
                        // faces the checks below unchanged.
                        if (effectiveComponents.Length > 0)
                            queryResult = effectiveComponents[0];
                    }
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, $"'queryResult' set as: {queryResult}.");

                // For sources, the chosen result fails when it is unroutable, already routed or
                // has full summing capacity. For destinations, the subjects' own routed state
                // takes the place of the capacity test.
                if (m_subjectsProvider.SubjectsAreSources())
                {
                    if (!queryResult.SubjectIsRoutable ||
                        queryResult.SubjectIsRouted ||
                        queryResult.IsSummingCapacityFull)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"subjectsAreSources: {true}, " +
                            $"'queryResult.SubjectIsRoutable' {queryResult.SubjectIsRoutable}, " +
                            $"'queryResult.SubjectIsRouted': {queryResult.SubjectIsRouted}, " +
                            $"'queryResult.IsSummingCapacityFull': {queryResult.IsSummingCapacityFull} - Not suitable for Make.");

                        return false;
                    }
                }
                else if (!queryResult.SubjectIsRoutable ||
                        queryResult.SubjectIsRouted ||
                        m_subjectsProvider.SubjectsAreRouted)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"subjectsAreSources: {false}, " +
                       $"'queryResult.SubjectIsRoutable' {queryResult.SubjectIsRoutable}, " +
                       $"'queryResult.SubjectIsRouted': {queryResult.SubjectIsRouted}, " +
                       $"'queryResult.IsSummingCapacityFull': {queryResult.IsSummingCapacityFull} - Not suitable for Make.");

                    return false;
                }
            }
            finally
            {
                s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(DetermineRoutesCanBeMade));
            }

            return true;
        }

        /// <summary>
        /// Looks only at query results that are components. Unmake is offered when any of them
        /// already has the subject routed. Replace needs at least one routable component, none
        /// routed to the subject, and a destination routed elsewhere. For sources that means any
        /// component result reports AnyIsRouted; for destinations it means the subjects themselves
        /// are routed. For example, sources with one routable, unrouted component whose AnyIsRouted
        /// is true give RoutesCanBeReplaced true and RoutesCanBeUnmadeToSubjects false.
        /// </summary>
        void DetermineRoutesCanBeUnmadeAndReplaced()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(DetermineRoutesCanBeUnmadeAndReplaced));

            try
            {
                if (!AreSubjectsAtleastSingleComponent() || !AreResultsAtleastSingleComponent())
                    return;

                List<RoutingQueryResult> components = new List<RoutingQueryResult>();
                bool subjectRoutableToResult = false;
                bool subjectRoutedToResult = false;
                bool anyResultRouted = false;

                foreach (RoutingQueryResult queryResult in m_queryResults)
                {
                    if (queryResult.RepresentsAComponent())                {
                        components.Add(queryResult);

                        if (queryResult.SubjectIsRoutable)
                            subjectRoutableToResult = true;

                        if (queryResult.SubjectIsRouted)
                            subjectRoutedToResult = true;

                        if (queryResult.AnyIsRouted)
                            anyResultRouted = true;
                    }
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "'components': " + components.RoutingQueryResultsToString());
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'subjectRoutableToResult': {subjectRoutableToResult}");
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'subjectRoutedToResult': {subjectRoutedToResult}");

                bool destinationRoutedElsewhere = m_subjectsProvider.SubjectsAreSources() ? anyResultRouted : m_subjectsProvider.SubjectsAreRouted;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'destinationRoutedElsewhere': {destinationRoutedElsewhere}");

                RoutesCanBeUnmadeToSubjects = subjectRoutedToResult;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'RoutesCanBeUnmadeToSubjects': {RoutesCanBeUnmadeToSubjects}");

                RoutesCanBeReplaced = subjectRoutableToResult && !subjectRoutedToResult && destinationRoutedElsewhere;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'RoutesCanBeReplaced': {RoutesCanBeReplaced}");
            }
            finally
            {
                s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(DetermineRoutesCanBeUnmadeAndReplaced));
            }
        }

        /// <summary>
        /// Make-all needs at least two subject components, and every query result must be routable
        /// or an effective component parent. The target set, range, is taken from the direct
        /// component results, else from components among nested results, else from the components
        /// under effective component parents, stopping at the first source that yields any.
        /// </summary>
        bool DetermineMakeAllAvailability()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(DetermineMakeAllAvailability));

            try
            {
                ushort componentCount = m_subjectsProvider.SubjectCollection.TotalComponentCount;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'componentCount': {componentCount}");

                if (componentCount < 2)
                    return false;

                bool allResultsAreEitherRoutableOrEffectiveComponentParents = m_queryResults.All(result => result.SubjectIsRoutable ||
                                                                                                             result.EffectiveComponentParent());

                s_trace.TraceEvent(TraceEventType.Information, 0, $"All 'm_queryResults' either 'SubjectIsRoutable' or 'EffectiveComponentParent': {allResultsAreEitherRoutableOrEffectiveComponentParents}");
                if (!allResultsAreEitherRoutableOrEffectiveComponentParents)
                    return false;

                var range = m_queryResults.GetComponentResults();
                if (range.Count == 0)
                {
                    foreach (var queryResult in m_queryResults)
                    {
                        if (queryResult.HasAnyNested)
                            range.AddRange(queryResult.Nested.GetComponentResults());
                    }

                    if (range.Count == 0)
                    {
                        foreach (var queryResult in m_queryResults)
                        {
                            if (queryResult.EffectiveComponentParent())
                            {
                                foreach (var result in queryResult.GetEffectiveComponentParentComponents())
                                    range.Add(result);
                            }
                        }
                    }
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, "'range': " + range.RoutingQueryResultsToString());

                int rangeCount = range.Count;
                // One range entry is enough only if it is not within the local host; otherwise at
                // least two are needed. For example, a single local-host entry gives rangeCount 1
                // and singlePhysicalComponent false, so the method returns false.
                bool singlePhysicalComponent = rangeCount == 1 && !range[0].IsWithinLocalHost;

                s_trace.TraceEvent(TraceEventType.Information, 0, $"'singlePhysicalComponent': {singlePhysicalComponent}, 'range.Count': {rangeCount}");
                if (!singlePhysicalComponent)
                {
                    if (rangeCount < 2)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "!singlePhysicalComponent and range.Length < 2. Not suitable for Make All.");
                        return false;
                    }
                }

                // Every target must be routable and not yet routed to the subject, so one
                // already-routed target blocks make-all.
                if (!range.All(result => result.SubjectIsRoutable && !result.SubjectIsRouted))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "A 'result' in 'range' is either not 'result.SubjectIsRoutable' or is 'result.SubjectIsRouted'. Not suitable for Make All.");
                    return false;
                }

                // Sources fail if any target's summing capacity is full; destinations fail if the
                // subjects are already routed.
                if (m_subjectsProvider.SubjectsAreSources())
                {
                    bool anyInRangeWithSummingCapacityFull = range.Any(result => result.IsSummingCapacityFull);
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"'anyInRangeWithSummingCapacityFull': {anyInRangeWithSummingCapacityFull}.");

                    if (anyInRangeWithSummingCapacityFull)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Not suitable for Make All.");
                        return false;
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"'m_subjectsProvider.SubjectsAreRouted': {m_subjectsProvider.SubjectsAreRouted}.");

                    if (m_subjectsProvider.SubjectsAreRouted)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, "Not suitable for Make All.");
                        return false;
                    }
                }
            }
            finally
            {
                s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(DetermineMakeAllAvailability));
            }

            return true;
        }

        /// <summary>
        /// Replace-all also needs two or more subject components and all query results routable. It
        /// builds range only from direct or nested component results, with no effective-parent
        /// fallback. Range must match the component count exactly, so three components with two
        /// targets fails.
        /// </summary>
        bool DetermineReplaceAllAvailability()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(DetermineReplaceAllAvailability));

            try
            {
                ushort componentCount = m_subjectsProvider.SubjectCollection.TotalComponentCount;
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'componentCount': {componentCount}.");

                if (componentCount < 2)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not Suitable for Replace All.");
                    return false;
                }

                bool allResultsSubjectIsRoutable = m_queryResults.All(result => result.SubjectIsRoutable);
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'allResultsSubjectIsRoutable': {allResultsSubjectIsRoutable}.");

                if (!allResultsSubjectIsRoutable)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not Suitable for Replace All.");
                    return false;
                }

                var range = m_queryResults.GetComponentResults();
                if (range.Count == 0)
                {
                    foreach (var queryResult in m_queryResults)
                    {
                        if (queryResult.HasAnyNested)
                            range.AddRange(queryResult.Nested.GetComponentResults());
                    }
                }

                s_trace.TraceEvent(TraceEventType.Information, 0, $"'range.Count': {range.Count}.");
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'componentCount': {componentCount}.");

                if (range.Count != componentCount)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Not Suitable for Replace All.");
                    return false;
                }

                // Replacement applies only to targets that are routable and not yet routed to the
                // subject; any routed or unroutable target blocks it.
                bool anyResultSubjectIsRoutedOrNotSubjectIsRoutable = range.Any(result => result.SubjectIsRouted || !result.SubjectIsRoutable);
                s_trace.TraceEvent(TraceEventType.Information, 0, $"'anyResultSubjectIsRoutedOrNotSubjectIsRoutable': {anyResultSubjectIsRoutedOrNotSubjectIsRoutable}.");

                if (anyResultSubjectIsRoutedOrNotSubjectIsRoutable)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"Not Suitable for Replace All.");
                    return false;
                }

                // There must be something to replace. For sources that means at least one target
                // routed elsewhere; for destinations it means the subjects are already routed.
                if (m_subjectsProvider.SubjectsAreSources())
                {
                    bool anyIsRoutedInRange = range.Any(result => result.AnyIsRouted);
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"'anyIsRoutedInRange': {anyIsRoutedInRange}.");

                    if (!anyIsRoutedInRange)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Not Suitable for Replace All.");
                        return false;
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, $"'m_subjectsProvider.SubjectsAreRouted': {m_subjectsProvider.SubjectsAreRouted}.");

                    if (!m_subjectsProvider.SubjectsAreRouted)
                    {
                        s_trace.TraceEvent(TraceEventType.Information, 0, $"Not Suitable for Replace All.");
                        return false;
                    }
                }
            }
            finally
            {
                s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(DetermineReplaceAllAvailability));
            }

            return true;
        }

        /// <summary>
        /// Traced wrapper around the inherited IsSubjectRoutedToResult. RefreshProperties uses it
        /// as the last fallback when neither exhaustive operation applies and the option allows it.
        /// </summary>
        bool DetermineRoutesCanBeUnmadeToSubjects()
        {
            s_trace.TraceEvent(TraceEventType.Start, 0, nameof(DetermineRoutesCanBeUnmadeToSubjects));

            try
            {
                return IsSubjectRoutedToResult();
            }
            finally
            {
                s_trace.TraceEvent(TraceEventType.Stop, 0, nameof(DetermineRoutesCanBeUnmadeToSubjects));
            }
        }

        /// <summary>
        /// Single-destination unmake. When the subjects are destinations, they must pass
        /// AreSubjectsSingleComponent and be routed. Otherwise the query results must pass
        /// AreResultsSingleComponent and at least one must report AnyIsRouted. Any other shape
        /// leaves the result false.
        /// </summary>
        protected override bool DetermineDestinationCanBeUnmade()
        {
            bool result = false;

            bool subjectsAreDests = m_subjectsProvider.SubjectsAreDests();

            if (subjectsAreDests && AreSubjectsSingleComponent() ||
               !subjectsAreDests && AreResultsSingleComponent())
            {
                result = subjectsAreDests ? m_subjectsProvider.SubjectsAreRouted : m_queryResults.Any(queryResult => queryResult.AnyIsRouted);
            }

            return result;
        }

        /// <summary>
        /// Same rule as DetermineDestinationCanBeUnmade but for more than one component: either
        /// subjects with TotalComponentCount above 1, or at least two component query results.
        /// </summary>
        protected override bool DetermineAllDestinationsCanBeUnmade()
        {
            bool result = false;

            bool subjectsAreDests = m_subjectsProvider.SubjectsAreDests();

            if (subjectsAreDests && m_subjectsProvider.SubjectCollection.TotalComponentCount > 1 ||
               !subjectsAreDests && ResultsContainMultipleComponents())
            {
                result = subjectsAreDests ? m_subjectsProvider.SubjectsAreRouted : m_queryResults.Any(queryResult => queryResult.AnyIsRouted);
            }

            return result;
        }

        /// <summary>
        /// Counts only results that are components and returns as soon as a second one is found;
        /// zero or one gives false.
        /// </summary>
        bool ResultsContainMultipleComponents()
        {
            int cComponents = 0;
            foreach (var queryResult in m_queryResults)
            {
                if (queryResult.RepresentsAComponent())
                {
                    if (++cComponents > 1)
                        return true;
                }
            }

            return false;
        }
    }
}
