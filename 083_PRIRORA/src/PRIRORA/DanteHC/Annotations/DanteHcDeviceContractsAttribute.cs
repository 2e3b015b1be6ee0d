namespace PRIRORA.DanteHC.Annotations
{
    using WelveZo.Annotations;
    using System.Linq;

    /// <summary>
    /// Describes the Device Contract versions that correspond to a given HC version.
    /// </summary>
    public sealed class DanteHcDeviceContractsAttribute : VersionsAttribute
    {
        /// <summary>
        /// Takes a snapshot of History each time the attribute is constructed, so any version added
        /// there is picked up.
        /// </summary>
        public DanteHcDeviceContractsAttribute()
            : base(ContractVersions.History.ToArray())
        {
        }
    }
}
