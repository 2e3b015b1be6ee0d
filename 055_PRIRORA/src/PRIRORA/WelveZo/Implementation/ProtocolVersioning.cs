/*
 * Answers feature questions about a protocol version by comparing it against the highest supported
 * version and the initial version.
 */
using System;

namespace PRIRORA.WelveZo.Implementation
{
    public static class ProtocolVersioning
    {
        public static readonly Version HighestSupportedVersion = ProtocolVersions.VersionOneDotFour;

        public static bool VersionHasDeviceContractVersioning(Version protocolVersion)
        {
            return protocolVersion.Major >= 1;
        }

        public static bool VersionIsComprehensible(Version protocolVersion)
        {
            // Only the major numbers are compared. A higher minor within the same major still
            // counts as comprehensible.
            return HighestSupportedVersion.Major >= protocolVersion.Major;
        }

        public static bool VersionHasLegacyParameterVersioning(Version protocolVersion)
        {
            // Legacy versioning applies only to a version exactly equal to the initial one.
            return protocolVersion.Equals(ProtocolVersions.InitialVersion);
        }
    }
}
