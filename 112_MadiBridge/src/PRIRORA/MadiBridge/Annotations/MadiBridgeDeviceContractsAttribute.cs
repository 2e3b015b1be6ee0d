namespace PRIRORA.MadiBridge.Annotations
{
    using System.Linq;
    using WelveZo.Annotations;

    /// <summary>
    /// Describes the Device Contract versions that the MADI Bridge driver supports.
    /// </summary>
    public sealed class MadiBridgeDeviceContractsAttribute : VersionsAttribute
    {
        public MadiBridgeDeviceContractsAttribute()
            : base(ContractVersions.History.ToArray())
        {
        }
    }
}
