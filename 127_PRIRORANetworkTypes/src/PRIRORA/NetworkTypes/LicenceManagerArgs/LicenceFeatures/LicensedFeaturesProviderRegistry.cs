using System;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures
{
    /// <summary>
    /// The process's one place for asking which features its licence grants (licensed device drivers ask it
    /// whether they may connect). The features come from a licence provider registered here; none is in this
    /// build, so no provider is registered and no feature is licensed.
    /// </summary>
    public sealed class LicensedFeaturesProviderRegistry
    {
        public static LicensedFeaturesProviderRegistry Instance { get; } = new LicensedFeaturesProviderRegistry();

        private LicensedFeaturesProviderRegistry() { }

        /// <summary>Raised when the licensed features change (a provider registering or its licence changing).</summary>
        public event EventHandler LicensedFeaturesChanged;

        public bool IsProviderRegistered => false;

        /// <summary>A feature is licensed only by a registered provider's licence; with none, no feature is.</summary>
        public bool IsFeatureLicensed(LicensedFeature feature) => false;
    }
}
