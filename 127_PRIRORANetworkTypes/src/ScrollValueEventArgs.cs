/*
 * Carries an integer scroll amount, optionally tagged with a surface id, with exact-type value
 * equality.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class ScrollValueEventArgs : ValueEventArgs {
        /// <summary> Serialization constructor (empty) </summary>
        public ScrollValueEventArgs() {
        }

        public ScrollValueEventArgs(int scrollValue) {
            // Without a surface id the base SurfaceId keeps its default.
            ScrollValue = scrollValue;
        }

        public ScrollValueEventArgs(int scrollValue, short surfaceId)
            : this(scrollValue) {
            SurfaceId = surfaceId;
        }

        [DataMember, ProtoMember(1)]
        public int ScrollValue { get; private set; }

        public override string ToString() {
            // The number follows the base text with no separating space.
            return base.ToString() + string.Format("{0}", ScrollValue);
        }

        public bool Equals(ScrollValueEventArgs other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            // Exact type match, so a subclass with the same amount is not equal.
            if (other.GetType() != GetType()) {
                return false;
            }

            return ScrollValue.Equals(other.ScrollValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }

            return Equals(obj as ScrollValueEventArgs);
        }

        public override int GetHashCode() {
            // The value itself serves as the hash, so equal amounts always hash equally.
            return ScrollValue;
        }
    }
}
