/*
 * Holds LINQ helpers that filter route sequences by endpoint address, domain nesting or client
 * host ID. It also turns a permission set's exclusivity for a client address into validation
 * codes. Every filter materialises its result as an array, so later changes to the source sequence
 * do not affect it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.Validation;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine {
    public static class EnumerableExtensions {
        /// <summary>
        /// Returns Routes from or to Address, whichever matches the Domain part of
        /// Address.
        /// </summary>
        /// <exception cref="ArgumentException"> Throws an ArgumentException if the Address
        /// does not match the all or none of the Domain. </exception>
        public static Route[] ToOrFrom(this IEnumerable<Route> routes, Address address) {
            // Source is checked first, so an address that is both source and destination is
            // matched only against route sources.
            if (address.IsSource)      return routes.Where(route => route.Source.Address.Equals(address)).ToArray();
            if (address.IsDestination) return routes.Where(route => route.Destination.Address.Equals(address)).ToArray();
            throw new ArgumentException("Address is not valid", "address");
        }

        public static Route[] WithinDomain(this IEnumerable<Route> routes, Address address, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.None) {
            // Nulls are dropped once here, so none of the three branches sees a null route.
            var nonNullRoutes = routes.WhereNotNull().ToArray();
            switch (ioStyle) {
                case PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source:  return nonNullRoutes.Where(route => address.EqualsOrNests(route.Source.Address)).ToArray();
                case PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination: return nonNullRoutes.Where(route => address.EqualsOrNests(route.Destination.Address)).ToArray();
                // With None, or any value other than Source or Destination, both sides are checked
                // and the two filtered sequences are passed to Flatten, source matches first.
                default: return Enumerables.Flatten(new[] { nonNullRoutes.Where(route => address.EqualsOrNests(route.Source.Address)), nonNullRoutes.Where(route => address.EqualsOrNests(route.Destination.Address)) }).ToArray();
            }
        }

        public static Route[] OfClient(this IEnumerable<Route> routes, HostID clientId) {
            return routes.Where(route => route.ClientID.Equals(clientId)).ToArray();
        }

        public static Route[] CrossReferenceByClient(this IEnumerable<Route> routes, IEnumerable<Permission> permissions) {
            // An inner join, so a route whose client has no permission is dropped, and a route
            // whose client appears in two permissions is returned twice.
            return routes.Join(permissions, route => route.ClientID, permission => permission.Client.HostID, (route, permission) => route).ToArray();
        }

        public static ValidationCodes CheckExclusivity(this IEnumerable<Permission> permissions, Address clientAddress) {
            switch (permissions.CheckExclusivityOfDomain(clientAddress)) {
                case Exclusivity.None:        return ValidationCodes.None;
                case Exclusivity.Exclusive:   return ValidationCodes.Exclusive;
                // A claimed name yields both flags set together, not Exclusive alone.
                case Exclusivity.NameClaimed: return ValidationCodes.Permitted | ValidationCodes.Exclusive;
                default:
                    // Reached for any Exclusivity value not handled above.
                    throw new ApplicationException();
            }
        }
    }
}
