using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using PRIRORA.UIFramework;

namespace PRIRORA.IONet.ViewModels.Tagging
{
    /// <summary>
    /// The tags of the master tag list offered to a target: the tag set or the domain whose tags
    /// are being edited.
    /// </summary>
    public class TagCloudViewModel : ViewModel
    {
        private readonly ObservableCollection<TagViewModel> masterTagList;
        private IHasTags target;

        public TagCloudViewModel(ObservableCollection<TagViewModel> masterTagList)
        {
            this.masterTagList = masterTagList;
            masterTagList.CollectionChanged += OnMasterTagListChanged;
        }

        /// <summary>
        /// What the cloud's tags are put on (a tag set or a domain); null for none.
        /// </summary>
        public IHasTags Target
        {
            get => target;
            set
            {
                if (ReferenceEquals(target, value))
                    return;
                target = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Raised when the tags of the master list change.</summary>
        public event EventHandler TagCloudChanged;

        public void ResetTarget()
        {
            Target = null;
        }

        /// <summary>The master list's tag with <paramref name="uid"/>, or null.</summary>
        public TagViewModel GetTagWithUid(int uid)
        {
            return masterTagList.FirstOrDefault(tag => tag.Uid == uid);
        }

        private void OnMasterTagListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            TagCloudChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    masterTagList.CollectionChanged -= OnMasterTagListChanged;
                    TagCloudChanged = null;
                    target = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
