/*
 * Wraps a dictionary that maps subjects to cached result editors, and exposes lookup, count,
 * enumeration and a filter for stale results. The dictionary is stored by reference, so entries
 * the owner adds or removes show up through this view. FilterOutOfDate uses GetResults to compare
 * each incoming result's cache id against the cached entry's Id.
 */
using PRIRORA.Routing.Remote;
using System.Collections.Generic;
using PRIRORA.Routing.Remote.Querying;
using System.Collections;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Provides view of object cache.
    /// </summary>
    ///
    sealed class QueryResultsCacheView : IEnumerable<KeyValuePair<Subject, OutlineInfoPaneEditor>>
    {
        private readonly Dictionary<Subject, OutlineInfoPaneEditor> cache;

        public QueryResultsCacheView(Dictionary<Subject, OutlineInfoPaneEditor> cache)
        {
            PriroraAssert.Assert(cache != null);
            this.cache = cache;
        }

        /// <summary>
        /// Gets the cache of results.
        /// </summary>
        ///
        public Dictionary<Subject, OutlineInfoPaneEditor> Cache
        {
            get
            {
                return this.cache;
            }
        }

        /// <summary>
        /// Gets the number of cached results in the cache.
        /// </summary>
        ///
        public int Count
        {
            get
            {
                return this.cache.Count;
            }
        }


        /// <summary>
        /// Filteres the given results removing any results
        /// which are out of date.
        /// </summary>
        ///
        public SubjectAndQueryResults[] FilterOutOfDate(IEnumerable<SubjectAndQueryResults> results)
        {
            PriroraAssert.Assert(results != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(results, result => result != null));

            List<SubjectAndQueryResults> upToDate = new List<SubjectAndQueryResults>();

            foreach (SubjectAndQueryResults subjectAndResults in results)
            {
                var cachedResults = this.GetResults(subjectAndResults.Subject);

                // A result is kept only if its subject is cached and the ids match. For example, a
                // cached Id of 5 with an incoming ResultsCacheId of 4 drops the result, and so
                // does a subject with no cache entry.
                if (cachedResults != null && cachedResults.Id == subjectAndResults.ResultsCacheId) {
                    upToDate.Add(subjectAndResults);
                }
            }

            // The array keeps the input order of the surviving results, and empty input gives an
            // empty array.
            var filtered = new SubjectAndQueryResults[upToDate.Count];
            for (int i = 0; i < upToDate.Count; i++) {
                filtered[i] = upToDate[i];
            }

            return filtered;
        }

        public OutlineInfoPaneEditor GetResults(Subject subject)
        {
            PriroraAssert.Assert(subject != null);
            // Returns null for an uncached subject, which FilterOutOfDate treats as out of date.
            return DictionaryHelperFunctions.TryGetValueOrDefault(this.cache, subject, null);
        }

        public IEnumerator<KeyValuePair<Subject, OutlineInfoPaneEditor>> GetEnumerator()
        {
            // Iterates the shared dictionary directly, so the owner should not change it while a
            // caller is enumerating.
            return this.cache.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
