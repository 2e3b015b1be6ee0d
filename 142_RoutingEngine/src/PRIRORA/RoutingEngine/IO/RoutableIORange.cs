/*
 * Holds the source and destination routables of a range. Each setter copies the given sequence
 * into an array, so later changes to a lazy source do not affect the stored values; null stays
 * null.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RoutingEngine.IO
{
    public class RoutableIORange<TSource, TDest> where TSource : IRoutable where TDest : IRoutable
    {
        private IEnumerable<TSource> sources;
        private IEnumerable<TDest> dests;

        public RoutableIORange()
        {
        }

        public IEnumerable<TSource> Sources
        {
            get => sources;
            set => sources = value != null ? value.ToArray() : null;
        }

        public IEnumerable<TDest> Dests
        {
            get => dests;
            set => dests = value != null ? value.ToArray() : null;
        }
    }
}
