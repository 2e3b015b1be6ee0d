using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.ResultOutput;

namespace PRIRORA.AssignerLib.Diagnostics
{
    /// <summary>
    /// One run of a listing command: the source of the results and the filters the user's
    /// arguments add. Run hands the source all filters, applied in the order they were added.
    /// </summary>
    public sealed class Query<T> : IDisposable
    {
        public delegate IEnumerable<T> Filter(IEnumerable<T> items);

        private ResultOutput.GetResults<T> getResults;
        private readonly List<Filter> filters = new List<Filter>();

        public Query(ResultOutput.GetResults<T> getResults)
        {
            this.getResults = getResults;
        }

        public void AddFilter(Filter filter)
        {
            filters.Add(filter);
        }

        public int NumFilters => filters.Count;

        public IEnumerable<T> Run()
        {
            if (getResults == null)
                throw new ObjectDisposedException(nameof(Query<T>));
            var steps = filters.ToArray();
            return getResults(steps.Length == 0 ? (Filter<T>)null : items => steps.Aggregate(items, (current, step) => step(current)));
        }

        public void Dispose()
        {
            getResults = null;
            filters.Clear();
        }
    }
}
