using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LicenceManagerArgs
{
    /// <summary>The features the console's licence grants. A new one grants none.</summary>
    [DataContract, ProtoContract]
    public class LicensedFeaturesValueEventArgs : ValueEventArgs
    {
    }
}
