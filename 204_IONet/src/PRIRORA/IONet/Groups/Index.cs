using System.Runtime.Serialization;

namespace PRIRORA.IONet.Groups
{
    /// <summary>The index of a group among the groups of one name (see <see cref="GroupingID"/>).</summary>
    [DataContract]
    public struct Index
    {
        public Index(int value)
        {
            Value = value;
        }

        [DataMember]
        public int Value { get; private set; }

        public override string ToString() => Value.ToString();
    }
}
