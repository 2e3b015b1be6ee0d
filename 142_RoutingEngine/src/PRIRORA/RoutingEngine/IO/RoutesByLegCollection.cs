/*
 * Maps leg numbers to routes in one dictionary. The indexer getter throws when the leg is absent,
 * which is why callers check ContainsLeg first. The indexer setter adds or overwrites a leg, while
 * Add throws on a duplicate leg. Enumeration yields the live key-value pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.IO
{
    public sealed class RoutesByLegCollection<TRoute> : IEnumerable<KeyValuePair<int, TRoute>> where TRoute : IDeepCloneable
    {
        private readonly Dictionary<int, TRoute> legToRoute = new Dictionary<int, TRoute>();

        public RoutesByLegCollection()
        {
        }

        public TRoute this[int leg]
        {
            get => legToRoute[leg];
            set => legToRoute[leg] = value;
        }

        public int Count => legToRoute.Count;

        public IEnumerable<TRoute> Routes => legToRoute.Values;

        public void Add(int key, TRoute value)
        {
            legToRoute.Add(key, value);
        }

        public bool Remove(int leg)
        {
            return legToRoute.Remove(leg);
        }

        /// <summary>
        /// Builds a new dictionary on every read, deep-cloning each route and casting it back to
        /// TRoute; the keys are copied as they are.
        /// </summary>
        public Dictionary<int, TRoute> DeepClone => legToRoute.ToDictionary(kvp => kvp.Key, kvp => (TRoute)kvp.Value.DeepClone());

        public bool ContainsLeg(int leg)
        {
            return legToRoute.ContainsKey(leg);
        }

        public void Clear()
        {
            legToRoute.Clear();
        }

        public IEnumerator<KeyValuePair<int, TRoute>> GetEnumerator()
        {
            return legToRoute.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
