/*
 * Lists the device contract versions 2.0 and 3.0 and wraps them in attributes. One attribute
 * declares every version in the history, and the other marks a member as added in 2.0.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.IONet.Parameters;

namespace PRIRORA.MixedFormatStageBox
{
    #region Contracts

    public static class ContractVersions
    {
        public static readonly Version InitialVersion = new Version(2, 0);
        public static readonly Version VersionThreePointZero = new Version(3, 0);

        /// <summary>
        /// Yields the versions oldest first. A version must be appended here before
        /// DeviceContractsAttribute will include it.
        /// </summary>
        public static IEnumerable<Version> History
        {
            get
            {
                yield return InitialVersion;
                yield return VersionThreePointZero;
            }
        }
    }

    namespace Annotations
    {
        public sealed class DeviceContractsAttribute : VersionsAttribute
        {
            public DeviceContractsAttribute() : base(
                ContractVersions.History.ToArray()
            ) { }
        }
        public sealed class InitialVersionFeatureAttribute : VersionActionAttribute
        {
            /// <summary>
            /// Records an Add action at InitialVersion, which is 2.0, for the annotated member.
            /// </summary>
            public InitialVersionFeatureAttribute()
                : base(ContractVersions.InitialVersion, VersionedAction.Add)
            { }
        }
    }

    #endregion Contracts
}
