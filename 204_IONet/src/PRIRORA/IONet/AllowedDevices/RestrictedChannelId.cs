using System;

namespace PRIRORA.IONet.AllowedDevices
{
    /// <summary>
    /// A restricted channel of a device: its kind and its number; <see cref="Invalid"/> for no
    /// restricted channel.
    /// </summary>
    public struct RestrictedChannelId : IEquatable<RestrictedChannelId>
    {
        public static readonly RestrictedChannelId Invalid = new RestrictedChannelId(RestrictedChannelType.Undefined, -1);

        public RestrictedChannelId(RestrictedChannelType type, int number)
        {
            Type = type;
            Number = number;
        }

        public RestrictedChannelType Type { get; }
        public int Number { get; }

        public bool Equals(RestrictedChannelId other) => Type == other.Type && Number == other.Number;
        public override bool Equals(object obj) => obj is RestrictedChannelId other && Equals(other);
        public override int GetHashCode() => ((int)Type * 397) ^ Number;
        public override string ToString() => $"{Type} {Number}";
    }
}
