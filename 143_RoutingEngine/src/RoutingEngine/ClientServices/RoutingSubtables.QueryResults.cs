/*
 * Holds query results keyed by subject and checks incoming replies against them. A reply is passed
 * on only when it names the results currently stored for its subject, and enumeration passes
 * through to the dictionary.
 */
namespace RoutingEngine.ClientServices
{
	using System.Collections;
	using System.Collections.Generic;
	using PRIRORA.Routing.Remote;
	using PRIRORA.Routing.Remote.Querying;
	using PRIRORA.UtilsLib;

	internal sealed class QueryResultsTable : IEnumerable<KeyValuePair<Subject, QueryResults>>
	{
		private readonly Dictionary<Subject, QueryResults> entries;
		public QueryResultsTable(Dictionary<Subject, QueryResults> entries)
		{
			PriroraAssert.Assert(entries != null);
			this.entries = entries;
		}

		/// <summary>
		/// Returns the underlying dictionary itself, so callers can change the table's contents
		/// through it.
		/// </summary>
		public Dictionary<Subject, QueryResults> Entries => entries;

        public int Count => entries.Count;

        public QueryResults Find(Subject subject)
		{
			PriroraAssert.Assert(subject != null);
			return this.entries.TryGetValueOrDefault(subject, null);
		}

		/// <summary>
		/// A reply is skipped when its subject is absent or when its ResultsCacheId differs from
		/// the stored results' Id. Survivors are copied into a new array in input order, and that
		/// array is empty when nothing matches.
		/// </summary>
		public SubjectAndQueryResults[] FilterCurrent(IEnumerable<SubjectAndQueryResults> replies)
		{
            PriroraAssert.Assert(replies != null);
            PriroraAssert.Assert(replies.ForAll(i => i != null));

			var list = new List<SubjectAndQueryResults>();

			foreach (var reply in replies)
			{
				var qr = this.Find(reply.Subject);

				if (qr == null) 
                    continue;

                if (qr.Id != reply.ResultsCacheId) 
                    continue;

				list.Add(reply);
			}

			SubjectAndQueryResults[] result = new SubjectAndQueryResults[list.Count];

			for (int i = 0; i < list.Count; i++)
                result[i] = list[i];

			return result;
		}

		public IEnumerator<KeyValuePair<Subject, QueryResults>> GetEnumerator()
		{
			return entries.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
