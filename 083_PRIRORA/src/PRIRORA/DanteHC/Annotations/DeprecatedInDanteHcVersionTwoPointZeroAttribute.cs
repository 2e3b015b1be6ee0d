namespace PRIRORA.DanteHC.Annotations
{
    using WelveZo;
    using WelveZo.Annotations;

    /// <summary>
    /// Marks a feature as deprecated, as of HC version 2.0, and not to be used (or requested).
    /// </summary>
    public sealed class DeprecatedInDanteHcVersionTwoPointZeroAttribute : VersionActionAttribute
    {
        /// <summary>
        /// Ties deprecation to the 2.0 contract, so the feature stays valid for every earlier
        /// version.
        /// </summary>
        public DeprecatedInDanteHcVersionTwoPointZeroAttribute()
            : base(ContractVersions.VersionTwoPointZero, VersionedAction.Deprecate)
        {
        }
    }
}
