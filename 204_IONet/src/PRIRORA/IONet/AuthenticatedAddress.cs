using System;
using PRIRORA.IONet.Permissions;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet
{
    /// <summary>
    /// An address together with the permission under which a client uses it (null where no
    /// permission covers the client and the address).
    /// </summary>
    public sealed class AuthenticatedAddress : IEquatable<AuthenticatedAddress>, IDeepCloneable
    {
        public AuthenticatedAddress(Address address, Permission permission)
        {
            Address = address ?? throw new ArgumentNullException(nameof(address));
            Permission = permission;
        }

        public Address Address { get; }

        public Permission Permission { get; }

        public HostID HostID => Address.HostID;

        public object DeepClone() => new AuthenticatedAddress(Address, Permission);

        public bool Equals(AuthenticatedAddress other) =>
            !ReferenceEquals(null, other) && Address.Equals(other.Address) && Equals(Permission, other.Permission);

        public override bool Equals(object obj) => Equals(obj as AuthenticatedAddress);

        public override int GetHashCode() => (Address.GetHashCode() * 397) ^ (Permission?.GetHashCode() ?? 0);

        public override string ToString() => Permission == null ? Address.ToString() : $"{Address} ({Permission})";
    }
}
