/*
 * Base for registries that expose source and destination registries together with the signals they
 * carry.
 */
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public abstract class RoutableIORegistry<TSource, TDest>
        where TSource : class, IRoutable
        where TDest : class, IRoutable
    {
        private readonly Signals signals;

        protected RoutableIORegistry(Signals signals)
        {
            // Construction asserts that at least one signal is given.
            PriroraAssert.Assert(signals != Signals.None);
            this.signals = signals;
        }

        public abstract Registry<TSource> Sources { get; }

        public abstract Registry<TDest> Dests { get; }

        public Signals Signals => signals;
    }
}
