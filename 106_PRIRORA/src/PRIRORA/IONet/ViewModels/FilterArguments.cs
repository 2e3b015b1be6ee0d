using PRIRORA.IONet.ViewModels.Tagging;

namespace PRIRORA.IONet.ViewModels
{
    /// <summary>
    /// A tag filter as applied: the logical devices carrying every one of <see cref="Tags"/> (null:
    /// those carrying no global tag), or, when not <see cref="Matching"/>, all the others.
    /// </summary>
    public sealed class FilterArguments
    {
        /// <summary>No tag selected: every logical device matches.</summary>
        public static readonly FilterArguments Empty = new FilterArguments(new TagViewModel[0], true);

        public FilterArguments(TagViewModel[] tags, bool matching)
        {
            Tags = tags;
            Matching = matching;
        }

        public TagViewModel[] Tags { get; }

        public bool Matching { get; }
    }
}
