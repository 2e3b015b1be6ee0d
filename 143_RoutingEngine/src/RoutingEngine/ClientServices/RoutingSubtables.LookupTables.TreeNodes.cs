/*
 * Wraps a dictionary of auto-route result caches keyed by subject. It offers lookup by subject and
 * a filter that drops replies made against an older cache; enumeration passes straight through to
 * the dictionary.
 */
using PRIRORA.UtilsLib;
using PRIRORA.RoutingEngine.ClientServices.Querying;

namespace RoutingEngine.ClientServices
{
	using System.Collections;
	using System.Collections.Generic;
	using PRIRORA.Routing.Remote;
	using PRIRORA.Routing.Remote.Querying;

	internal sealed class AutoRoutesResultsTable : IEnumerable<KeyValuePair<Subject, AutoRouteResultsCache>>
	{
        private readonly Dictionary<Subject, AutoRouteResultsCache> entries;
		public AutoRoutesResultsTable(Dictionary<Subject, AutoRouteResultsCache> entries)
		{
			PriroraAssert.Assert(entries != null);
			// The dictionary is stored by reference, so later changes by its owner show through
			// this table.
			this.entries = entries;
		}

		public int Count => entries.Count;

        public AutoRouteResultsCache Find(Subject subject)
		{
			PriroraAssert.Assert(subject != null);
			return this.entries.TryGetValueOrDefault(subject, null);
		}

		/// <summary>
		/// A reply is kept only if its subject has a cache here whose Id equals the reply's
		/// ResultsCacheId. A reply tagged 4 for a subject whose cache now has Id 5 is dropped.
		/// Survivors keep their input order.
		/// </summary>
		public SubjectAndAutoRoutes[] FilterCurrent(IEnumerable<SubjectAndAutoRoutes> replies)
		{
            PriroraAssert.Assert(replies != null);
            PriroraAssert.Assert(replies.ForAll(i => i != null));

			var list = new List<SubjectAndAutoRoutes>();

			foreach (var reply in replies)
			{
				var qr = Find(reply.Subject);

				if (qr == null)
					continue;

				if (qr.Id != reply.ResultsCacheId)
					continue;

				list.Add(reply);
			}
			SubjectAndAutoRoutes[] result = new SubjectAndAutoRoutes[list.Count];

			for (int i = 0; i < list.Count; i++)
				result[i] = list[i];

			return result;
		}

		public IEnumerator<KeyValuePair<Subject, AutoRouteResultsCache>> GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
