/*
 * Extends the tag contract with add and remove operations, each returning a bool.
 */
namespace PRIRORA.IONet.ViewModels.Tagging
{
    public interface ITagsCollection : IHasTags
    {
        bool AddTag(TagViewModel tag);
        bool RemoveTag(TagViewModel tag);
    }
}
