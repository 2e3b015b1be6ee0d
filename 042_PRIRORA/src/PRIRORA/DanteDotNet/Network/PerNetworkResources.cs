using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DanteDotNet.Network
{
    /// <summary>
    /// One resource per Dante network (primary, secondary), in network order. A network with no
    /// resource has no entry.
    /// </summary>
    public sealed class PerNetworkResources<T> : IEnumerable<KeyValuePair<NetworkId, T>>, IEquatable<PerNetworkResources<T>>
    {
        private readonly SortedDictionary<NetworkId, T> resources;

        public PerNetworkResources(IEnumerable<KeyValuePair<NetworkId, T>> source)
        {
            resources = new SortedDictionary<NetworkId, T>();
            foreach (KeyValuePair<NetworkId, T> pair in source)
                resources[pair.Key] = pair.Value;
        }

        /// <summary>The networks, primary first.</summary>
        public static IEnumerable<NetworkId> NetworkIds => Enum.GetValues(typeof(NetworkId)).Cast<NetworkId>();

        /// <summary>
        /// The first item goes to the primary network, the second to the secondary; items beyond
        /// the networks and null items are left out.
        /// </summary>
        public static PerNetworkResources<T> BuildFrom(IEnumerable<T> items)
        {
            return new PerNetworkResources<T>(NetworkIds.Zip(items, (networkId, item) => new KeyValuePair<NetworkId, T>(networkId, item))
                                                        .Where(pair => pair.Value != null));
        }

        /// <summary>Each network's resource converted, on the same networks.</summary>
        public static PerNetworkResources<T> BuildFrom<TSource>(IEnumerable<KeyValuePair<NetworkId, TSource>> source, Func<TSource, T> selector)
        {
            return new PerNetworkResources<T>(source.Select(pair => new KeyValuePair<NetworkId, T>(pair.Key, selector(pair.Value))));
        }

        public bool HasResourceForNetwork(NetworkId networkId) => resources.ContainsKey(networkId);

        public T this[NetworkId networkId] => resources.TryGetValue(networkId, out T resource) ? resource : default;

        /// <summary>
        /// Applies the other set's resource to this set's resource of the same network; returns
        /// the networks whose resource the update reports as changed.
        /// </summary>
        public PerNetworkResources<T> UpdateFrom<TOther>(PerNetworkResources<TOther> other, Func<T, TOther, bool> update)
        {
            return new PerNetworkResources<T>(resources.Where(pair => other.resources.ContainsKey(pair.Key) && update(pair.Value, other.resources[pair.Key])).ToList());
        }

        /// <summary>The resources alone, in network order.</summary>
        public T[] ToArray() => resources.Values.ToArray();

        public IEnumerator<KeyValuePair<NetworkId, T>> GetEnumerator() => resources.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(PerNetworkResources<T> other)
        {
            return other != null && resources.Count == other.resources.Count
                && resources.All(pair => other.resources.TryGetValue(pair.Key, out T value) && EqualityComparer<T>.Default.Equals(pair.Value, value));
        }

        public override bool Equals(object obj) => Equals(obj as PerNetworkResources<T>);

        public override int GetHashCode() => resources.Aggregate(0, (hash, pair) => hash * 31 + pair.Key.GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(pair.Value));

        public override string ToString() => string.Join(", ", resources.Select(pair => pair.Key + ": " + pair.Value));
    }
}
