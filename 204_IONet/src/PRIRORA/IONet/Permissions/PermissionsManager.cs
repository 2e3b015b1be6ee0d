using System;
using System.Collections.Generic;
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
                return Result.Ok;
            }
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
