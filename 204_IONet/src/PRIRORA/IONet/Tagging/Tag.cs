using System.Runtime.Serialization;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// A tag that belongs to one domain only, known by its name.
    /// </summary>
    [DataContract]
    public sealed class Tag : ITag
    {
        public Tag(string name)
        {
            Name = name;
        }

        [DataMember]
        public string Name { get; private set; }

        public override string ToString() => Name;
    }
}
