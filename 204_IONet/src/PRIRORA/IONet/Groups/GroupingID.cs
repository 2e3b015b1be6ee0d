using System.Runtime.Serialization;

namespace PRIRORA.IONet.Groups
{
    /// <summary>
    /// The group a host belongs to (e.g. local or remote devices); the network query service sends
    /// it to clients.
    /// </summary>
    [DataContract]
    public struct GroupingID
    {
        /// <summary>No group.</summary>
        public static readonly GroupingID None = default(GroupingID);

        public GroupingID(string name)
        {
            Name = name;
        }

        /// <summary>A group among others of one name (the audio server's local host is in "Local" 1).</summary>
        public GroupingID(string name, Index index)
        {
            Name = name;
            Index = index;
        }

        /// <summary>The group's index among those of its name; unset (0) for a group given by name only.</summary>
        [DataMember]
        public Index Index { get; private set; }

        /// <summary>The group's name (e.g. "Remote"); null for no group.</summary>
        [DataMember]
        public string Name { get; private set; }

        public override string ToString() => Name ?? string.Empty;
    }
}
