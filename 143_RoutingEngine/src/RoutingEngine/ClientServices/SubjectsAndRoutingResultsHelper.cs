using System.Collections.Generic;
using System.Linq;
using PRIRORA.Routing.Remote;
using PRIRORA.UtilsLib;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying;

namespace RoutingEngine.ClientServices
{
    internal static class SubjectsAndRoutingResultsHelper
    {
        /// <summary>
        /// Converts a KeyValue collection of subjects and their corresponding
        /// query results to SubjectAndQueryResults collection.
        /// </summary>
        /// <param name="resultsBySubject">
        /// The key value pairs that associate subjects and query results, cannot be null,
        /// nor can the array of query results in a value be null.
        /// </param>
        /// <returns>
        /// An enumerable collection of each value in the parameter converted into a
        /// SubjectAndQueryResults object.
        /// </returns>
        public static IEnumerable<SubjectAndQueryResults> ToSubjectAndQueryResults(this
            IEnumerable<KeyValuePair<Subject,QueryResults>> resultsBySubject)
        {
            PriroraAssert.Assert(resultsBySubject != null, "resultsBySubject is null");
            // Checks every value up front; the per-item check in the loop repeats it for builds
            // where ForAll behaves differently.
            PriroraAssert.Assert(
                PriroraAssert.ForAll(resultsBySubject, pair =>
                    pair.Value != null));

            // returns IEnumerable
            var ouput = new List<SubjectAndQueryResults>();
            foreach (var pair in resultsBySubject)
            {
                PriroraAssert.Assert(pair.Value != null, "pair.Value is null");

                // The value's Id travels with each entry so consumers can tell which result set it
                // came from.
                ouput.Add(new SubjectAndQueryResults(
                    pair.Key,
                    pair.Value.ToArray(),
                    pair.Value.Id));
            }

            return ouput;
        }

        /// <summary>
        /// Converts a KeyValue collection of subjects and their corresponding
        /// query results to SubjectAndQueryResults collection. Only those results
        /// of 'oldResults' that are absent from the matching entry of 'newResults'
        /// are in the returned collection.
        /// </summary>
        /// <param name="oldResults">
        /// The key value pairs that associate subjects and query results, cannot be null,
        /// nor can the array of query results in a value be null.
        /// </param>
        /// <param name="newResults">
        /// The key value pairs to compare against, in the same order as 'oldResults'.
        /// </param>
        /// <returns>
        /// An enumerable collection of each value in the parameter converted into a
        /// SubjectAndQueryResults object.
        /// </returns>
        public static IEnumerable<SubjectAndQueryResults> ToSubjectAndQueryResultsDelta(this IEnumerable<KeyValuePair<Subject,
            QueryResults>> oldResults,
            IEnumerable<KeyValuePair<Subject,QueryResults>> newResults)
        {
            PriroraAssert.Assert(oldResults != null, "oldResults is null");
            PriroraAssert.Assert(newResults != null, "newResults is null");

            // Both inputs are materialised so they can be indexed in step; the two sequences are
            // matched by position, not by subject.
            var oldPairs =
                new List<KeyValuePair<Subject, QueryResults>>(oldResults);
            var newPairs =
                new List<KeyValuePair<Subject, QueryResults>>(newResults);

            // returns IEnumerable
            var ouput = new List<SubjectAndQueryResults>();
            // newResults needs at least as many entries as oldResults, or indexing it past its end
            // throws. Extra new entries are ignored.
            for (int i = 0; i < oldPairs.Count; i++)
            {
                var delta = new List<RoutingQueryResult>();
                // Despite its name, the loop variable holds an old result. Any old result with no
                // equal in the matching new entry goes into the delta.
                foreach (RoutingQueryResult newResult in oldPairs[i].Value)
                {
                    if (!newPairs[i].Value.Any(r => r.Equals(newResult)))
                    {
                        delta.Add(newResult);
                    }
                }

                // Every subject is emitted even if its delta is empty; the key comes from the old
                // pair but the Id from the new one.
                ouput.Add(new SubjectAndQueryResults(
                              oldPairs[i].Key,
                              delta.ToArray(),
                              newPairs[i].Value.Id));
            }

            return ouput;
        }

        /// <summary>
        /// Converts a KeyValue collection of subjects and their corresponding
        /// auto routes to SubjectAndAutoRoutes collection.
        /// </summary>
        /// <param name="resultsBySubject">
        /// The key value pairs that associate subjects and auto routes, cannot be null,
        /// nor can the array of auto routes in a value be null.
        /// </param>
        /// <returns>
        /// An enumerable collection of each value in the parameter converted into a
        /// SubjectAndAutoRoutes object.
        /// </returns>
        public static IEnumerable<SubjectAndAutoRoutes> ToSubjectAndAutoRoutes(this IEnumerable<KeyValuePair<Subject,
            AutoRouteResultsCache>>
            resultsBySubject)
        {
            PriroraAssert.Assert(resultsBySubject != null, "resultsBySubject is null");
            PriroraAssert.Assert(
                PriroraAssert.ForAll(resultsBySubject, pair =>
                    pair.Value != null));

            // returns IEnumerable
            var ouput = new List<SubjectAndAutoRoutes>();
            foreach (var pair in resultsBySubject)
            {
                PriroraAssert.Assert(pair.Value != null, "pair.Value is null");

                // Same packaging as the query-result conversion: subject, copied array and the
                // value's Id.
                ouput.Add(new SubjectAndAutoRoutes(
                              pair.Key,
                              pair.Value.ToArray(),
                              pair.Value.Id));
            }

            return ouput;
        }

        /// <summary>
        /// Converts a KeyValue collection of subjects and their corresponding
        /// auto routes to SubjectAndAutoRoutes collection. Only those auto routes
        /// of 'oldResults' that are absent from the matching entry of 'newResults'
        /// are in the returned collection.
        /// </summary>
        /// <param name="oldResults">
        /// The key value pairs that associate subjects and auto routes, cannot be null,
        /// nor can the array of auto routes in a value be null.
        /// </param>
        /// <param name="newResults">
        /// The key value pairs to compare against, in the same order as 'oldResults'.
        /// </param>
        /// <returns>
        /// An enumerable collection of each value in the parameter converted into a
        /// SubjectAndAutoRoutes object.
        /// </returns>
        public static IEnumerable<SubjectAndAutoRoutes> ToSubjectAndAutoRoutesDelta(this IEnumerable<KeyValuePair<Subject,
            AutoRouteResultsCache>> oldResults,
            IEnumerable<KeyValuePair<Subject,AutoRouteResultsCache>> newResults)
        {
            PriroraAssert.Assert(oldResults != null, "oldResults is null");
            PriroraAssert.Assert(newResults != null, "newResults is null");

            // The two sequences are paired by position, just as in the query-result delta.
            var oldPairs =
                new List<KeyValuePair<Subject,AutoRouteResultsCache>>(oldResults);
            var newPairs =
                new List<KeyValuePair<Subject,AutoRouteResultsCache>>(newResults);

            // returns IEnumerable
            var ouput = new List<SubjectAndAutoRoutes>();
            // oldResults must not be longer than newResults, or indexing the new list past its end
            // throws.
            for (int i = 0; i < oldPairs.Count; i++)
            {
                var delta = new List<AutoRoute>();
                foreach (AutoRoute newResult in oldPairs[i].Value)
                {
                    if (!newPairs[i].Value.Any(r => r.Equals(newResult)))
                    {
                        delta.Add(newResult);
                    }
                }

                // The subject key comes from the old pair and the Id from the new pair; they only
                // match if both inputs are in the same order.
                ouput.Add(new SubjectAndAutoRoutes(
                              oldPairs[i].Key,
                              delta.ToArray(),
                              newPairs[i].Value.Id));
            }

            return ouput;
        }
    }
}   
