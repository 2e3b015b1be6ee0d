/*
 * Pairs a protocol version with a device contract version as an immutable value with value
 * equality: two contracts are equal only when both versions are equal. The two factory methods
 * supply the protocol version from ProtocolVersioning.HighestSupportedVersion or
 * ProtocolVersions.InitialVersion.
 */
using System;

namespace PRIRORA.WelveZo.Implementation
{
    public sealed class CommsContract : IEquatable<CommsContract>
    {
        public CommsContract(Version protocolVersion, Version deviceContractVersion)
        {
            this.protocolVersion = protocolVersion;
            this.deviceContractVersion = deviceContractVersion;
        }

        public static CommsContract BuildWithHighestSupportedProtocolVersion(Version deviceContractVersion)
        {
            return new CommsContract(ProtocolVersioning.HighestSupportedVersion, deviceContractVersion);
        }

        public static CommsContract BuildWithLowestSupportedProtocolVersion(Version deviceContractVersion)
        {
            return new CommsContract(ProtocolVersions.InitialVersion, deviceContractVersion);
        }

        public Version ProtocolVersion => protocolVersion;

        public Version DeviceContractVersion => deviceContractVersion;

        /// <summary>
        /// A null argument gives false. Otherwise the protocol versions are compared first, and the
        /// device contract versions are compared only when the protocol versions match.
        /// </summary>
        public bool Equals(CommsContract other)
        {
            if (other == null)
            {
                return false;
            }

            if (ProtocolVersion.Equals(other.ProtocolVersion))
            {
                return DeviceContractVersion.Equals(other.DeviceContractVersion);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CommsContract);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so this is (protocol hash * 397) ^ device
            // hash. Weighting one side makes a contract with its two versions swapped unlikely to
            // hash alike.
            return ProtocolVersion.GetHashCode() * 397 ^ DeviceContractVersion.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("CommsContract [protocol {0}][device contract {1}]", ProtocolVersion,
DeviceContractVersion);
        }

        private readonly Version protocolVersion;

        private readonly Version deviceContractVersion;
    }
}
