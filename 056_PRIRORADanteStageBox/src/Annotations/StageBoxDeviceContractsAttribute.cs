using System.Linq;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Declares that a stage box driver supports every contract version in
    /// <see cref="ContractVersions.History"/> (read by the Prirora ConMon device host).
    /// </summary>
    public sealed class StageBoxDeviceContractsAttribute : VersionsAttribute
    {
        public StageBoxDeviceContractsAttribute()
            : base(ContractVersions.History.ToArray())
        {
        }
    }
}
