using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// The provider of parameter control of each item of type <typeparamref name="T"/> (039's DSP
    /// dests): an item has one provider or none.
    /// </summary>
    public sealed class ParameterControlRegistry<T>
    {
        private readonly Dictionary<T, IProvidesParameterControl> providers = new Dictionary<T, IProvidesParameterControl>();

        /// <summary>The items and their providers as they stand now.</summary>
        public IEnumerable<KeyValuePair<T, IProvidesParameterControl>> Records
        {
            get { lock (providers) { return providers.ToArray(); } }
        }

        /// <summary>The provider of <paramref name="item"/>, or null.</summary>
        public IProvidesParameterControl GetProvider(T item)
        {
            lock (providers)
            {
                return providers.TryGetValue(item, out var provider) ? provider : null;
            }
        }
    }
}
