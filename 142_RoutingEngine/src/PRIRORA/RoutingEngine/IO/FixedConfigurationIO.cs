/*
 * An IO with a fixed index and leg count set at construction. Because the count never changes,
 * NumLegsChanged ignores adding and removing handlers, and FormatLabeller is always null.
 */
using System;
using PRIRORA.IONet;

namespace PRIRORA.RoutingEngine.IO
{
    public class FixedConfigurationIO : IIndexed<int>, IHasLegs, IDisposable
    {
        private readonly int index;
        private readonly int numLegs;

        public FixedConfigurationIO(int index, int numLegs)
        {
            this.index = index;
            this.numLegs = numLegs;
        }

        public int Index => index;

        int IHasLegs.NumLegs() => numLegs;

        ILabelsFormat IHasLegs.FormatLabeller => null;

        event EventHandler<LegsConfigChangeEventArgs> IHasLegs.NumLegsChanged
        {
            add { }
            remove { }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty here; subclasses override it to release their own resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
