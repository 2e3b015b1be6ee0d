using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// Finds the global tags known on this side of the network.
    /// </summary>
    public interface ILooksUpGlobalTags
    {
        /// <summary>The tag with <paramref name="uid"/>, or null.</summary>
        GlobalTag GetByUid(int uid);
    }

    public static class GlobalTagsLookupExtensions
    {
        /// <summary>
        /// Points each reference at the tag with its uid; a reference to a tag that is not known
        /// is left unresolved.
        /// </summary>
        public static void ResolveReferences(this ILooksUpGlobalTags globalTagsLookup, IEnumerable<GlobalTagReference> references)
        {
            foreach (var reference in references)
            {
                reference.GlobalTag = globalTagsLookup.GetByUid(reference.Uid);
            }
        }

        /// <summary>
        /// The global tag references of <paramref name="domain"/> and of every domain below it.
        /// </summary>
        public static IEnumerable<GlobalTagReference> ExtractAllGlobalTagReferences(this Domain domain)
        {
            return (domain.Tags ?? new ITag[0]).OfType<GlobalTagReference>()
                .Concat(domain.SubDomains.SelectMany(ExtractAllGlobalTagReferences));
        }
    }
}
