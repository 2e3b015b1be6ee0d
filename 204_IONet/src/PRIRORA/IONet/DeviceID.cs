using System;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The identity of the device behind a host (e.g. its serial), by which the network finds
    /// the host again when the device returns.
    /// </summary>
    public sealed class DeviceID : IEquatable<DeviceID>
    {
        public DeviceID(string value)
        {
            Value = value ?? string.Empty;
        }

        public string Value { get; }

        public bool Equals(DeviceID other) => !ReferenceEquals(null, other) && string.Equals(Value, other.Value, StringComparison.Ordinal);
        public override bool Equals(object obj) => Equals(obj as DeviceID);
        public override int GetHashCode() => StringComparer.Ordinal.GetHashCode(Value);
        public override string ToString() => Value;
    }
}
