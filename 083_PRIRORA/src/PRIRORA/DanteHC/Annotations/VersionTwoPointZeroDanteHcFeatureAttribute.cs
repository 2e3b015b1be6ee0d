namespace PRIRORA.DanteHC.Annotations
{
    using WelveZo;
    using WelveZo.Annotations;

    /// <summary>
    /// Marks a feature as having been added in version 2.0 of the HC Device Contract.
    /// </summary>
    public sealed class VersionTwoPointZeroDanteHcFeatureAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Adds the feature at contract 2.0, so devices on earlier contracts do not offer it.
        /// </summary>
        public VersionTwoPointZeroDanteHcFeatureAttribute()
            : base(ContractVersions.VersionTwoPointZero, VersionedAction.Add)
        {
        }
    }
}
