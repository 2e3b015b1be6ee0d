/*
 * Decides which route operations are offered, without tracing, and also blocks operations when
 * component results are restricted. RefreshProperties first sets the single make, unmake and
 * replace flags from the component results. It then runs make-all, replace-all and
 * unmake-to-subjects as an else-if chain that may raise RoutesCanBeMade or overwrite
 * RoutesCanBeUnmadeToSubjects. The checks read the inherited m_subjectsProvider and
 * m_queryResults, and make-all may also read m_exhaustiveResults.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.Routing.Remote.Querying.RoutingProperties
{
    using PRIRORA.Routing.Remote.EnumerableExtensions;

    sealed class StandardRoutingProperties : RoutingProperties
    {
        StandardRoutingProperties(RoutingPropertiesParams @params)
                : base(@params)
        {
        }

        public static RoutingProperties Build(RoutingPropertiesParams @params)
        {
            return new StandardRoutingProperties(@params);
        }

        /// <summary>
        /// Single-route flags are set first, so the chain below can only raise RoutesCanBeMade to
        /// true and can only replace RoutesCanBeUnmadeToSubjects in its last branch.
        /// </summary>
        protected override void RefreshProperties()
        {
            DetermineSingleRouteAvailability();

            if (DetermineMakeAllAvailability())
            {
                RoutesCanBeMadeExhaustively = true;

                if (Options.Options.CanRouteUnequalSourceAndDestination)
                    RoutesCanBeMade = true;
            }
            else if (DetermineReplaceAllAvailability())
                RoutesCanBeReplacedExhaustively = true;
            else if (Options.Options.CanUnmakeRoutesWhenSubjectHasMultipleComponents)
                RoutesCanBeUnmadeToSubjects = IsSubjectRoutedToResult();
        }

        /// <summary>
        /// Judges all component results together. Make needs some routable one, none routed, none
        /// restricted and room to sum the subject. Unmake needs some routed one and none
        /// restricted. Replace needs some routable one, none routed, none restricted and a
        /// destination routed elsewhere.
        /// </summary>
        void DetermineSingleRouteAvailability()
        {
            var componentResults = m_queryResults.GetComponentResults();

            bool subjectRoutable = componentResults.Any(queryResult => queryResult.SubjectIsRoutable);
            bool subjectRouted = componentResults.Any(queryResult => queryResult.SubjectIsRouted);
            bool destinationRouted = m_subjectsProvider.SubjectsAreSources() ? componentResults.Any(queryResult => queryResult.AnyIsRouted) : m_subjectsProvider.SubjectsAreRouted;
            bool resultIsRestricted = componentResults.Any(queryResult => queryResult.IsRestricted);

            // Sources need at least one component result with free summing capacity; destinations
            // need no subject at full summing capacity.
            bool canSumSubject;
            if (m_subjectsProvider.SubjectsAreSources())
            {
                canSumSubject = componentResults.Any(queryResult => !queryResult.IsSummingCapacityFull);
            }
            else
            {
                canSumSubject = !m_subjectsProvider.SubjectCollection.ContainsSubjectWithFullSummingCapacity;
            }

            RoutesCanBeMade = !resultIsRestricted &&  subjectRoutable && !subjectRouted && canSumSubject;
            RoutesCanBeUnmadeToSubjects = !resultIsRestricted && subjectRouted;
            RoutesCanBeReplaced = !resultIsRestricted && subjectRoutable && !subjectRouted && destinationRouted;
        }

        bool DetermineMakeAllAvailability()
        {
            ushort componentCount = m_subjectsProvider.SubjectCollection.TotalComponentCount;

            if (componentCount < 2)
                return false;

            // A directly routable result must also be unrouted to pass, unless it is an effective
            // component parent.
            bool allResultsAreEitherRoutableOrEffectiveComponentParents = 
                m_queryResults.All(result => !result.SubjectIsRouted && result.SubjectIsRoutable || result.EffectiveComponentParent());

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
                            range.AddRange(queryResult.GetEffectiveComponentParentComponents());
                        }
                    }
                }
            }

            // Without the unequal option, range must hold exactly one target per subject
            // component; with it, any count passes this step.
            if (!Options.Options.CanRouteUnequalSourceAndDestination && range.Count != componentCount)
                return false;

            if (!AreAllComponentsRoutableToSubject(range, componentCount))
                return false;

            if (m_subjectsProvider.SubjectsAreSources())
            {
                if (range.Any(result => result.IsSummingCapacityFull))
                    return false;
            }
            else
            {
                if (m_subjectsProvider.SubjectsAreRouted)
                    return false;
            }

            return true;
        }

        bool DetermineReplaceAllAvailability()
        {
            ushort componentCount = m_subjectsProvider.SubjectCollection.TotalComponentCount;

            if (componentCount < 2)
                return false;

            bool allResultsSubjectIsRoutable = m_queryResults.All(result => result.SubjectIsRoutable);

            if (!allResultsSubjectIsRoutable)
                return false;

            var range = m_queryResults.GetComponentResults();
            if (range.Count == 0)
            {
                foreach (var queryResult in m_queryResults)
                {
                    if (queryResult.HasAnyNested)
                        range.AddRange(queryResult.Nested.GetComponentResults());
                }
            }

            if (range.Count != componentCount)
                return false;

            // Restricted targets also block replace-all, alongside routed or unroutable ones.
            if (range.Any(result => result.IsRestricted || result.SubjectIsRouted || !result.SubjectIsRoutable))
                return false;

            if (m_subjectsProvider.SubjectsAreSources())
            {
                if (!range.Any(result => result.AnyIsRouted))
                    return false;
            }
            else
            {
                if (!m_subjectsProvider.SubjectsAreRouted)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A single selected target defers to the exhaustive list when one exists. With
        /// componentCount 4, the first four exhaustive results must all be unrestricted, routable
        /// and unrouted. Otherwise every selected target is checked against the same three
        /// conditions.
        /// </summary>
        bool AreAllComponentsRoutableToSubject(List<RoutingQueryResult> selectedResults, int componentCount)
        {
            if (selectedResults.Count == 1 && m_exhaustiveResults != null)
            {
                return m_exhaustiveResults.Take(componentCount).All(result => !result.IsRestricted && result.SubjectIsRoutable && !result.SubjectIsRouted);
            }
            else
            {
                return selectedResults.All(result => !result.IsRestricted && result.SubjectIsRoutable && !result.SubjectIsRouted);
            }
        }
    }
}
