/*
 * Two-level store that maps a key to a per-leg collection of routed items. GetRouted(key) returns
 * a deep-cloned dictionary, so callers cannot alter stored items, or null when the key is absent.
 * GetRouted(key, leg) returns default when either level is missing.
 */
using System.Collections.Generic;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class LegRoutesDatabase<TKey, TRouted> where TRouted : IDeepCloneable
    {
        private readonly Dictionary<TKey, RoutesByLegCollection<TRouted>> keyToLegToRouted = new Dictionary<TKey, RoutesByLegCollection<TRouted>>();

        public LegRoutesDatabase() { }

        public bool ContainsKey(TKey key)
        {
            return keyToLegToRouted.ContainsKey(key);
        }

        /// <summary>
        /// ContainsKey is checked before indexing because the dictionary indexer throws on a
        /// missing key.
        /// </summary>
        public Dictionary<int, TRouted> GetRouted(TKey key)
        {
            return keyToLegToRouted.ContainsKey(key) ? keyToLegToRouted[key].DeepClone : null;
        }

        public TRouted GetRouted(TKey key, int legNumber)
        {
            if (!keyToLegToRouted.ContainsKey(key))
            {
                return default;
            }

            RoutesByLegCollection<TRouted> legToRouted = keyToLegToRouted[key];
            return legToRouted.ContainsLeg(legNumber) ? legToRouted[legNumber] : default;
        }

        /// <summary>
        /// Creates the per-key collection on first use; storing an existing leg overwrites it
        /// instead of throwing.
        /// </summary>
        public void Store(TKey key, int legNumber, TRouted routed)
        {
            RoutesByLegCollection<TRouted> legToRouted;
            if (!keyToLegToRouted.ContainsKey(key))
            {
                legToRouted = new RoutesByLegCollection<TRouted>();
                keyToLegToRouted.Add(key, legToRouted);
            }
            else
            {
                legToRouted = keyToLegToRouted[key];
            }

            legToRouted[legNumber] = routed;
        }

        public void Remove(TKey key)
        {
            keyToLegToRouted.Remove(key);
        }

        /// <summary>
        /// Removing the last leg leaves an empty per-key collection, so ContainsKey still returns
        /// true for that key.
        /// </summary>
        public void Remove(TKey key, int legNumber)
        {
            if (!keyToLegToRouted.ContainsKey(key))
            {
                return;
            }

            keyToLegToRouted[key].Remove(legNumber);
        }
    }
}
