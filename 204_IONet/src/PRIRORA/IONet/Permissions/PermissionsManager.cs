using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Permissions
{
    /// <summary>
    /// The outcome of registering or adjusting a permission.
    /// </summary>
    public enum Result
    {
        /// <summary>Nothing was done (e.g. no such permission to adjust).</summary>
        None,
        Ok,
        /// <summary>The same permission was registered before.</summary>
        AlreadyRegistered,
        /// <summary>The client already holds another permission over the target.</summary>
        AlreadyPermitted,
        /// <summary>The permission was registered before and has since been adjusted.</summary>
        AlreadyAdjusted,
        Whitelisted,
        /// <summary>The client or the target is not a published domain.</summary>
        NodeNotFound,
    }

    /// <summary>
    /// The permissions between published domains: one for each client and target.
    /// </summary>
    public sealed class PermissionsManager
    {
        private readonly Dictionary<Tuple<Address, Address>, Entry> permissions = new Dictionary<Tuple<Address, Address>, Entry>();
        private readonly DomainsManager domains;

        public PermissionsManager(DomainsManager domains)
        {
            this.domains = domains;
        }

        /// <summary>Raised after a registered permission's levels were adjusted.</summary>
        public event EventHandler<RegistrationEventArgs<Permission>> PermissionAdjusted;

        /// <summary>Raised before a registered permission is withdrawn.</summary>
        public event EventHandler<RegistrationEventArgs<Permission>> PermissionToBeDeregistered;

        /// <summary>The registered permissions.</summary>
        public IEnumerable<Permission> Permissions
        {
            get { lock (permissions) { return permissions.Values.Select(entry => entry.Permission).ToArray(); } }
        }

        /// <summary>
        /// <paramref name="address"/> with the permission that governs the client at
        /// <paramref name="clientAddress"/> over it: of those covering both, the one for the
        /// narrowest target and client (null if none).
        /// </summary>
        public AuthenticatedAddress GetAuthenticatedAddress(Address address, Address clientAddress)
        {
            var permission = Permissions.TargetingDomainsWithin(address).ApplyingTo(clientAddress).OrderByDomain().FirstOrDefault();
            return new AuthenticatedAddress(address, permission);
        }

        /// <summary>
        /// The domain that owns the domain at <paramref name="address"/>: the client of the
        /// owning permission over it, or null.
        /// </summary>
        public Domain GetOwnerOf(Address address)
        {
            var owning = Permissions.TargetingDomainsWithin(address)
                .Where(permission => permission.OwnerLevel == OwnerLevel.Owned || permission.OwnerLevel == OwnerLevel.DomainOwner)
                .OrderByDomain().FirstOrDefault();
            return owning == null ? null : domains.GetDomain(owning.Client);
        }

        /// <summary>
        /// Withdraws the permission between the same client and target; false if there is none.
        /// </summary>
        public bool Deregister(Permission permission)
        {
            Entry entry;
            lock (permissions)
            {
                if (!permissions.TryGetValue(Key(permission), out entry)) { return false; }
            }
            PermissionToBeDeregistered?.Invoke(this, new RegistrationEventArgs<Permission>(entry.Permission));
            lock (permissions) { permissions.Remove(Key(permission)); }
            return true;
        }

        public Result Register(Permission permission)
        {
            if (!AreDomainsPublished(permission)) { return Result.NodeNotFound; }
            lock (permissions)
            {
                var key = Key(permission);
                if (permissions.TryGetValue(key, out var entry))
                {
                    if (entry.WasAdjusted) { return Result.AlreadyAdjusted; }
                    return entry.Permission.HasSameLevels(permission) ? Result.AlreadyRegistered : Result.AlreadyPermitted;
                }
                permissions.Add(key, new Entry { Permission = permission });
                return Result.Ok;
            }
        }

        /// <summary>
        /// Replaces the levels of the registered permission between the same client and target.
        /// </summary>
        public Result Adjust(Permission permission)
        {
            if (!AreDomainsPublished(permission)) { return Result.NodeNotFound; }
            lock (permissions)
            {
                if (!permissions.TryGetValue(Key(permission), out var entry)) { return Result.None; }
                entry.Permission = permission;
                entry.WasAdjusted = true;
            }
            PermissionAdjusted?.Invoke(this, new RegistrationEventArgs<Permission>(permission));
            return Result.Ok;
        }

        private bool AreDomainsPublished(Permission permission) =>
            domains.GetDomain(permission.Client) != null && domains.GetDomain(permission.Target) != null;

        private static Tuple<Address, Address> Key(Permission permission) => Tuple.Create(permission.Client, permission.Target);

        private sealed class Entry
        {
            public Permission Permission;
            public bool WasAdjusted;
        }
    }
}
