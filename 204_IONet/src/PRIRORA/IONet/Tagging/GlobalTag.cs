using System;
using System.Runtime.Serialization;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// A tag the whole system shares; domains carry <see cref="GlobalTagReference"/>s to it. Its
    /// <see cref="Uid"/> identifies it: two instances with one uid (say, one sent to a client) are
    /// the same tag.
    /// </summary>
    [DataContract]
    public sealed class GlobalTag : ITag, IEquatable<GlobalTag>
    {
        public GlobalTag(int uid, string name)
        {
            Uid = uid;
            Name = name;
        }

        [DataMember]
        public int Uid { get; private set; }

        [DataMember]
        public string Name { get; private set; }

        public GlobalTag(int uid, string name, bool isTopLevel)
            : this(uid, name)
        {
            IsTopLevel = isTopLevel;
        }

        /// <summary>Whether the tag heads a group of its own where tags group domains (e.g. the logical devices).</summary>
        [DataMember]
        public bool IsTopLevel { get; private set; }

        public bool Equals(GlobalTag other) => !ReferenceEquals(null, other) && Uid == other.Uid;
        public override bool Equals(object obj) => Equals(obj as GlobalTag);
        public override int GetHashCode() => Uid;
        public override string ToString() => Name;
    }
}
