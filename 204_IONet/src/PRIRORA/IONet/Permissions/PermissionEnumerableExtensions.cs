using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.IONet.Permissions
{
    /// <summary>
    /// How a domain is held by a client with full control over it.
    /// </summary>
    public enum Exclusivity
    {
        /// <summary>No client holds the domain exclusively.</summary>
        None,
        /// <summary>Another client holds the domain exclusively.</summary>
        Exclusive,
        /// <summary>The client asking holds the domain exclusively.</summary>
        NameClaimed,
    }

    /// <summary>
    /// Picks permissions out of a set by their client, target and levels.
    /// </summary>
    public static class PermissionEnumerableExtensions
    {
        /// <summary>Those whose client is <paramref name="clientAddress"/> or a domain above it.</summary>
        public static IEnumerable<Permission> ApplyingTo(this IEnumerable<Permission> permissions, Address clientAddress) =>
            permissions.Where(permission => permission.Client.EqualsOrNests(clientAddress));

        /// <summary>Those whose target is <paramref name="address"/> or a domain above it (the domain lies within the target).</summary>
        public static IEnumerable<Permission> TargetingDomainsWithin(this IEnumerable<Permission> permissions, Address address) =>
            permissions.Where(permission => permission.Target.EqualsOrNests(address));

        public static IEnumerable<Permission> WithOwnerLevel(this IEnumerable<Permission> permissions, OwnerLevel ownerLevel) =>
            permissions.Where(permission => permission.OwnerLevel == ownerLevel);

        public static IEnumerable<Permission> WithPriority(this IEnumerable<Permission> permissions, Priority priority) =>
            permissions.Where(permission => permission.Priority == priority);

        /// <summary>The narrowest first: by the depth of the target, then of the client.</summary>
        public static IEnumerable<Permission> OrderByDomain(this IEnumerable<Permission> permissions) =>
            permissions.OrderByDescending(permission => permission.Target.Depth).ThenByDescending(permission => permission.Client.Depth);

        /// <summary>
        /// Whether a client holds full control (<see cref="ControlLevel.FullControl"/>) of the
        /// domain these permissions target, and whether it is the client at
        /// <paramref name="clientAddress"/>.
        /// </summary>
        public static Exclusivity CheckExclusivityOfDomain(this IEnumerable<Permission> permissions, Address clientAddress)
        {
            var exclusive = permissions.Where(permission => permission.ControlLevel == ControlLevel.FullControl).ToArray();
            if (exclusive.Length == 0) { return Exclusivity.None; }
            return exclusive.ApplyingTo(clientAddress).Any() ? Exclusivity.NameClaimed : Exclusivity.Exclusive;
        }
    }
}
