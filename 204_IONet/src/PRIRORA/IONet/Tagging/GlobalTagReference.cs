using System.Runtime.Serialization;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// A domain's use of a <see cref="GlobalTag"/>. Only the tag's uid travels; where the reference
    /// arrives it is resolved (<see cref="GlobalTagsLookupExtensions.ResolveReferences"/>) to that
    /// side's instance of the tag, whose name it then shows.
    /// </summary>
    [DataContract]
    public sealed class GlobalTagReference : ITag
    {
        public GlobalTagReference(GlobalTag globalTag)
        {
            Uid = globalTag.Uid;
            GlobalTag = globalTag;
        }

        [DataMember]
        public int Uid { get; private set; }

        /// <summary>The tag referred to, or null while the reference is not resolved.</summary>
        public GlobalTag GlobalTag { get; internal set; }

        public string Name => GlobalTag?.Name;

        public override string ToString() => Name ?? $"#{Uid}";
    }
}
