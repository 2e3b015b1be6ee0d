using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.UtilsLib;

namespace RoutingEngine {
    /// <summary>
    /// Keeps a symmetric link map: each route adds each endpoint to the other's set, so a lookup
    /// from either side finds the other.
    /// </summary>
    internal sealed class DomainToAddressActivations {
        /// <summary>
        /// Addresses mapped to the addresses they are routed with.
        /// </summary>
        private readonly Dictionary<Address, HashSet<Address>> links = new Dictionary<Address, HashSet<Address>>();

        /// <summary>
        /// Addresses routed with the given address, or null if there are none.
        /// </summary>
        public Address[] GetLinkedAddresses(Address address) {
            var linked = links.TryGetValueOrDefault(address, null);
            // Returns a copy, so callers may change the array without touching the stored set.
            return linked == null ? null : linked.ToArray();
        }

        public bool HasLinks(Address address) {
            var linked = links.TryGetValueOrDefault(address, null);
            // An address with no links returns false; emptied sets are removed, so a stored entry
            // should not be empty.
            return linked != null && linked.Count != 0;
        }

        public uint GetLinkCount(Address address) {
            var linked = links.TryGetValueOrDefault(address, null);
            return linked == null ? 0 : (uint)linked.Count;
        }

        /// <summary>
        /// To be called after Domain added notifications.
        /// </summary>
        /// <param name="route"></param>
        public void AddRoute(PRIRORA.RoutingEngine.Route route) {
            // Both directions are stored so that removal can undo each one on its own.
            AddLink(route.Source.Address,      route.Destination.Address);
            AddLink(route.Destination.Address, route.Source.Address);
        }

        /// <summary>
        /// To be called after Domain removed notifications.
        /// </summary>
        public void RemoveRoute(PRIRORA.RoutingEngine.Route route) {
            // If a route was never added, both calls return without change.
            RemoveLink(route.Source.Address,      route.Destination.Address);
            RemoveLink(route.Destination.Address, route.Source.Address);
        }

        private void AddLink(Address address, Address other) {
            HashSet<Address> linked;
            if (!this.links.TryGetValue(address, out linked)) {
                this.links[address] = new HashSet<Address> { other };
            } else {
                // A HashSet ignores a duplicate, so adding the same route twice leaves one link,
                // and one removal then clears it.
                linked.Add(other);
            }
        }

        private void RemoveLink(Address address, Address other) {
            HashSet<Address> linked;
            if (!this.links.TryGetValue(address, out linked)) {
                return;
            }
            // The set is dropped once empty, so GetLinkedAddresses returns null rather than an
            // empty array.
            linked.Remove(other);
            // Cleanup
            if (linked.Count == 0) this.links.Remove(address);
        }
    }
}
