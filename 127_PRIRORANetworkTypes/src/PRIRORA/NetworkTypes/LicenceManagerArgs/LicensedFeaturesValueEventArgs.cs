using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    /// <summary>The features the console's licence grants. A new one grants none.</summary>
    [DataContract, ProtoContract]
    public class LicensedFeaturesValueEventArgs : ValueEventArgs
    {
        /// <summary>The features granted, as the licence manager sends them.</summary>
        [DataMember, ProtoMember(1)]
        public List<LicensedFeature> LicensedFeatures { get; set; } = new List<LicensedFeature>();

        /// <summary>Whether the licence grants the feature (196's LicensedFeaturesViewModel).</summary>
        public bool IsFeatureLicensed(LicensedFeature feature)
        {
            return LicensedFeatures != null && LicensedFeatures.Contains(feature);
        }
    }
}
