/*
 * Extension methods that turn sequences of subject and result-set pairs into
 * SubjectAndQueryResults records. ListDomain copies each pair as it stands, while SplitFunction
 * compares an old and a new sequence position by position and keeps only the results that
 * disappeared. The methods share no state.
 */
namespace RoutingEngine.ClientServices {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    
    using PRIRORA.Routing.Remote.Querying;
    using PRIRORA.UtilsLib;

    /// <summary>Extension methods useful for client services.</summary>
    internal static class NetworkPaneEditor {
        #region Public methods

        /// <summary>
        /// Builds the whole list eagerly, in input order; each record takes the result set's Id.
        /// </summary>
        public static IEnumerable<SubjectAndQueryResults> ListDomain(this IEnumerable<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>> resultsBySubject)
        {
            PriroraAssert.Assert(resultsBySubject != null, "resultsBySubject is null");
            PriroraAssert.Assert(PriroraAssert.ForAll(resultsBySubject, pair => pair.Value != null));
            List<SubjectAndQueryResults> list
                = new List<SubjectAndQueryResults>();
            foreach (KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor> pair in resultsBySubject)
            {
                PriroraAssert.Assert(pair.Value != null, "pair.Value is null");
                list.Add(new SubjectAndQueryResults(pair.Key, SequenceExtensions.ToNewArray<RoutingQueryResult>(pair.Value), pair.Value.Id));
            }
            return list;
        }

        /// <summary>
        /// Pairs old and new entries by index, not by subject key, so newResults must hold at least
        /// as many entries as oldResults, in matching order. Example: old entry 0 holds results A
        /// and B, new entry 0 holds only B, so the output entry 0 holds A.
        /// </summary>
        public static IEnumerable<SubjectAndQueryResults> SplitFunction(this IEnumerable<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>> oldResults, IEnumerable<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>> newResults)
        {
            PriroraAssert.Assert(oldResults != null, "oldResults is null");
            PriroraAssert.Assert(newResults != null, "newResults is null");

            // Both inputs are copied into lists so they can be read by index.
            List<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>> list
                = new List<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>>(oldResults);
            List<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>> newResultsList                = new List<KeyValuePair<PRIRORA.Routing.Remote.Subject, OutlineInfoPaneEditor>>(newResults);

            List<SubjectAndQueryResults> removedResultsList                = new List<SubjectAndQueryResults>();
            // Loop over the subjects in oldResults.
            for (int subjectIndex = 0; subjectIndex < list.Count; subjectIndex++)
            {
                // Loop over query results for the subject.
                List<RoutingQueryResult> removedList
                    = new List<RoutingQueryResult>();

                foreach (RoutingQueryResult result in list[subjectIndex].Value)
                {
                    // Each old result is checked against every new result with Equals, so the cost
                    // grows with the product of the two set sizes.
                    if (!SequenceExtensions.HasAny<RoutingQueryResult>(newResultsList[subjectIndex].Value, other => other.Equals(result)))
                    {
                        removedList.Add(result);
                    }
                }
                // An entry is added for every old subject, even when nothing was removed; it uses
                // the old subject key but the new set's Id.
                removedResultsList                    .Add(new SubjectAndQueryResults(
                        list[subjectIndex].Key, removedList.ToArray(),
                            newResultsList[subjectIndex].Value.Id));
            }
            return removedResultsList;
        }

        #endregion
    }
}
