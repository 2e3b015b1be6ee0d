/*
 * Event payload wrapping a LoadData snapshot and a LoadDataRequest for DataContract and
 * protobuf-net transport. Equality and hashing defer to LoadData's own overrides. Clone makes an
 * independent copy by cloning the LoadData, whose Clone in turn clones each thread and compute
 * entry. The parameterless constructor leaves LoadData null and the request at its default enum
 * value.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Value event args for load data class
    /// </summary>
    [DataContract]
    [ProtoContract]
    public class LoadDataValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public LoadDataValueEventArgs(LoadData loadData, LoadDataRequest request = LoadDataRequest.None)
        {
            LoadData = loadData;
            LoadDataRequest = request;
        }

        /// <summary>
        /// Parameterless constructor for serialisation
        /// </summary>
        public LoadDataValueEventArgs()
        {
        }

        /// <summary>
        /// Load data contract
        /// </summary>
        [DataMember]
        [ProtoMember(1)]
        public LoadData LoadData { get; private set; }

        /// <summary>
        /// Load data request
        /// </summary>
        [ProtoMember(2)]
        [DataMember]
        public LoadDataRequest LoadDataRequest { get; private set; }

        public bool Equals(LoadDataValueEventArgs other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType()) return false;
            // The static object.Equals accepts a null LoadData on either side and otherwise calls
            // LoadData's override.
            return Equals(LoadData, other.LoadData) && LoadDataRequest == other.LoadDataRequest;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LoadDataValueEventArgs);
        }

        public override object Clone()
        {
            // A null LoadData stays null. Otherwise the copy from LoadData.Clone means edits to
            // the clone's threads or computes never reach this instance.
            return new LoadDataValueEventArgs(LoadData == null ? null : LoadData.Clone() as LoadData, LoadDataRequest);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null LoadData contributes 0, so the hash is then just the request's integer
                // value.
                return ((null != LoadData ? LoadData.GetHashCode() : 0) * 397) ^ (int)LoadDataRequest;
            }
        }
    }
}
