namespace PRIRORA.DanteHC.Annotations
{
    using WelveZo;
    using WelveZo.Annotations;

    /// <summary>
    /// Marks a feature as having been present in the initial HC Device Contract version..
    /// </summary>
    public sealed class OriginalDanteHcFeatureAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Anchors the feature at the implicit pre-contract version, so every contract version
        /// includes it.
        /// </summary>
        public OriginalDanteHcFeatureAttribute()
            : base(ContractVersions.PreContractsImplicitVersion, VersionedAction.Add)
        {
        }
    }
}
