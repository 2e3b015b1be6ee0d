/*
 * Resolves the GlobalTagReference elements of newTags through the lookup, then hands the whole
 * array to the entity's ReplaceTags.
 */
using System.Linq;
using PRIRORA.IONet.Tagging;

namespace PRIRORA.IONet.Remote.Tagging
{
    public static class RemoteTaggingExtensions
    {
        public static void ReplaceTags(this ILooksUpGlobalTags globalTagsLookup, NetEntity netEntity, ITag[] newTags)
        {
            globalTagsLookup.ResolveReferences(newTags.OfType<GlobalTagReference>());
            netEntity.ReplaceTags(newTags);
        }
    }
}
