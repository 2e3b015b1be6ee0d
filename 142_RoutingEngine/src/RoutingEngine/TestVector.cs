/*
 * Checks route addresses against the Allowed Devices database held by NetManager, through one
 * shared instance.
 */
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal class TestVector : Singleton<TestVector>
    {
        private const string RestrictionReason = "restricted by the Allowed Devices list";

        public Result CheckRestrictions(Route route) {
            // Either end being restricted gives RestrictedDestination; the destination is checked
            // first and the source only when it passes.
            if (IsRestricted(route.Destination.Address) || IsRestricted(route.Source.Address)) {
                return Result.RestrictedDestination;
            }

            return Result.Ok;
        }

        public bool IsAnyAddressRestricted(AddressedRoutesSpecifier specifier, out string reason) {
            reason = string.Empty;
            // Sources are checked before destinations and the loop stops at the first restricted
            // address; reason stays empty when none is.
            foreach (Address address in specifier.Sources.Concat(specifier.Destinations)) {
                if (IsRestricted(address)) {
                    reason = RestrictionReason;
                    return true;
                }
            }

            return false;
        }

        private bool IsRestricted(Address address) {
            return NetManager.Instance.AllowedDevicesDatabase.IsAddressRestricted(address);
        }
    }
}
