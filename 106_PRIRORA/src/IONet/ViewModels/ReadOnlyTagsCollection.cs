/*
 * A base for tag holders whose Tags list can be read or replaced but which refuse every add or
 * remove request.
 */
using System.Collections.ObjectModel;
using PRIRORA.IONet.ViewModels.Tagging;

namespace IONet.ViewModels
{
    abstract class ReadOnlyTagsCollection : ITagsCollection, IHasTags
    {
        public ObservableCollection<TagViewModel> Tags
        {          
            get; set; 
        }

        public bool AddTag(TagViewModel tag)
        {
            // Always reports failure and leaves Tags unchanged.
            return false;
        }

        public bool RemoveTag(TagViewModel tag)
        {
            return false;
        }
    }
}
