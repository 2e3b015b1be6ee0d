using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// A working set of tags picked from the tagging context's master tag list (a tag filter's
    /// current selection). A tag that leaves the master list leaves the set.
    /// </summary>
    public class CustomTagSetViewModel : ViewModel, ITagsCollection
    {
        private readonly TaggingContextViewModel taggingContext;

        public CustomTagSetViewModel(TaggingContextViewModel taggingContext)
        {
            this.taggingContext = taggingContext;
            taggingContext.MasterTagList.CollectionChanged += OnMasterTagListChanged;
        }

        public ObservableCollection<TagViewModel> Tags { get; } = new ObservableCollection<TagViewModel>();

        /// <summary>
        /// False, and nothing changes, for null, a tag already in the set or one not in the master
        /// list.
        /// </summary>
        public bool AddTag(TagViewModel tag)
        {
            if (!CanAddTag(tag))
                return false;

            Tags.Add(tag);
            return true;
        }

        public bool RemoveTag(TagViewModel tag)
        {
            return tag != null && Tags.Remove(tag);
        }

        /// <summary>
        /// Adds the tags that <see cref="AddTag"/> would take, in order.
        /// </summary>
        public void AddTags(IEnumerable<TagViewModel> tags)
        {
            foreach (var tag in tags)
                AddTag(tag);
        }

        public void ClearTags()
        {
            Tags.Clear();
        }

        private bool CanAddTag(TagViewModel tag)
        {
            return tag != null && !Tags.Contains(tag) && taggingContext.MasterTagList.Contains(tag);
        }

        private void OnMasterTagListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var tag in Tags.Where(tag => !taggingContext.MasterTagList.Contains(tag)).ToArray())
                Tags.Remove(tag);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                    taggingContext.MasterTagList.CollectionChanged -= OnMasterTagListChanged;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
