using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Annotations;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Marks a feature present in the stage box's implicit pre-contract version, so every contract
    /// version has it.
    /// </summary>
    public sealed class OriginalStageBoxFeatureAttribute : VersionActionAttribute
    {
        public OriginalStageBoxFeatureAttribute()
            : base(ContractVersions.PreContractsImplicitVersion, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    /// Marks a feature added in version 1.0 of the stage box Device Contract (the optional features).
    /// </summary>
    public sealed class VersionOneStageBoxFeatureAttribute : VersionActionAttribute
    {
        public VersionOneStageBoxFeatureAttribute()
            : base(ContractVersions.VersionOnePointZero, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    /// Marks a feature added in version 1.1 of the stage box Device Contract.
    /// </summary>
    public sealed class VersionOnePointOneStageBoxFeatureAttribute : VersionActionAttribute
    {
        public VersionOnePointOneStageBoxFeatureAttribute()
            : base(ContractVersions.VersionOnePointOne, VersionedAction.Add)
        {
        }
    }

    /// <summary>
    /// Marks a feature added in version 2.0 of the stage box Device Contract.
    /// </summary>
    public sealed class VersionTwoPointZeroStageBoxFeatureAttribute : VersionActionAttribute
    {
        public VersionTwoPointZeroStageBoxFeatureAttribute()
            : base(ContractVersions.VersionTwoPointZero, VersionedAction.Add)
        {
        }
    }
}
