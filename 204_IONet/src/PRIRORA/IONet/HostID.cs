using System;
using System.Globalization;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The number the network gives a host when it is registered; <see cref="Default"/> (zero)
    /// stands for no host.
    /// </summary>
    [Serializable] // travels to the network clients (WCF)
    public struct HostID : IEquatable<HostID>, INetDecoratable
    {
        public static readonly HostID Default = default(HostID);

        public HostID(ushort value)
        {
            Value = value;
        }

        public ushort Value { get; }

        /// <summary>False for <see cref="Default"/>, which stands for no host.</summary>
        public bool IsSet => Value != 0;

        /// <summary>The host's name where one is published and asked for, else its ID.</summary>
        public string ToDecoratedString(DecoratedStringFlags flags = DecoratedStringFlags.Defaults) => new Address(this).ToDecoratedString(flags);

        public bool Equals(HostID other) => Value == other.Value;
        public override bool Equals(object obj) => obj is HostID other && Equals(other);
        public override int GetHashCode() => Value;
        public static bool operator ==(HostID a, HostID b) => a.Equals(b);
        public static bool operator !=(HostID a, HostID b) => !a.Equals(b);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
