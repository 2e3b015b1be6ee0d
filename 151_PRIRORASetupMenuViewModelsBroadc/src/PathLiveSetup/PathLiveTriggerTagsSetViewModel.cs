/*
 * Keeps the trigger tags being edited as three collections: real tags, placeholder dummy tags, and
 * AllTags, which combines both. A real tag is accepted only if it is in the tagging context's
 * MasterTagList and not already held, and any change to the master list removes held tags that are
 * no longer in it. AddTag, RemoveTag and RemoveDummyTag update their own list and AllTags
 * together. AddTags, AddDummyTags, ClearTags and ClearDummyTags touch only their own list, so
 * AllTags is refilled with RebuildAllTags afterwards, as PathLiveTriggerTagsViewModel.ReloadTags
 * does. The two commands pass a UI parameter to AddTag or RemoveTag, and each change to AllTags
 * raises property-changed for Tags and DummyTags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
	public class PathLiveTriggerTagsSetViewModel : ViewModel, ITagsCollection, IHasTags
	{
		private readonly TaggingContextViewModel taggingContextViewModel;

		public PathLiveTriggerTagsSetViewModel(TaggingContextViewModel taggingContext)
		{
			taggingContextViewModel = taggingContext;
			// Subscribing here means every change to the master list prunes Tags through
			// RemoveTagsNotInMasterList.
			taggingContextViewModel.MasterTagList.CollectionChanged += OnMasterTagListChanged;

			Tags = new ObservableCollection<TagViewModel>();
			DummyTags = new ObservableCollection<DummyTagViewModel>();
			AllTags = new ObservableCollection<ITagOrDummyTagViewModel>();
			AllTags.CollectionChanged += OnAllTagsChanged;

			InitializeCommands();
		}
		#region Commands

		private ICommand addTagCommand;

		public ICommand AddTagCommand
		{
			get { return addTagCommand; }
			private set { addTagCommand = value; }
		}

		private ICommand removeTagCommand;

		public ICommand RemoveTagCommand
		{
			get { return removeTagCommand; }
			private set { removeTagCommand = value; }
		}
		#endregion

		#region Data

		private ObservableCollection<TagViewModel> tags;

		private ObservableCollection<DummyTagViewModel> dummyTags;

		private ObservableCollection<ITagOrDummyTagViewModel> allTags;

		public ObservableCollection<TagViewModel> Tags
		{
			get { return tags; }
			private set { tags = value; }
		}

		public ObservableCollection<DummyTagViewModel> DummyTags
		{
			get { return dummyTags; }
			private set { dummyTags = value; }
		}

		public ObservableCollection<ITagOrDummyTagViewModel> AllTags
		{
			get { return allTags; }
			private set { allTags = value; }
		}
		#endregion
		/// <summary>
		/// Raise property changed events for tags every time AllTags changes. Used to update filtered tag clouds.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAllTagsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			OnPropertyChanged("Tags");
			OnPropertyChanged("DummyTags");
		}

		public void RebuildAllTags()
		{
			AllTags.Clear();
			((IEnumerable<ITagOrDummyTagViewModel>) Tags).Concat(DummyTags).ForEach(AllTags.Add);
		}

		/// <summary>
		/// Returns false for null, for a tag already held, or for a tag not in the master list; it
		/// returns true only after the tag is added to both Tags and AllTags.
		/// </summary>
		public bool AddTag(TagViewModel tag)
		{
			if (tag == null)
			{
				return false;
			}

			if (Tags.Contains(tag))
			{
				return false;
			}

			if (!IsInMasterTagList(tag))
			{
				return false;
			}

			Tags.Add(tag);
			AllTags.Add(tag);
			return true;
		}

		/// <summary>
		/// Returns false for null or for a tag not held; otherwise it removes the tag from both
		/// Tags and AllTags.
		/// </summary>
		public bool RemoveTag(TagViewModel tag)
		{
			if (tag == null)
			{
				return false;
			}

			if (!Tags.Contains(tag))
			{
				return false;
			}

			Tags.Remove(tag);
			AllTags.Remove(tag);
			return true;
		}

		public bool RemoveDummyTag(DummyTagViewModel d)
		{
			if (!DummyTags.Contains(d))
			{
				return false;
			}

			DummyTags.Remove(d);
			AllTags.Remove(d);

			return true;
		}

		public void AddTags(IEnumerable<TagViewModel> tags)
		{
			// Where is evaluated lazily, one element at a time, so a tag repeated in the input is
			// rejected once its first copy has been added to Tags.
			foreach (var tag in tags.Where(CanAddTag))
			{
				Tags.Add(tag);
			}
		}

		public void AddDummyTags(IEnumerable<DummyTagViewModel> dummyTags)
		{
			foreach (var tag in dummyTags.Where(CanAddDummyTag))
			{
				DummyTags.Add(tag);
			}
		}

		public void ClearTags()
		{
			Tags.Clear();
		}

		public void ClearDummyTags()
		{
			DummyTags.Clear();
		}

		private void InitializeCommands()
		{
			// Only ExecuteDelegate is set; the typed checks are in ExecuteAddTag and
			// ExecuteRemoveTag.
			AddTagCommand = new SimpleCommand {ExecuteDelegate = ExecuteAddTag};
			RemoveTagCommand = new SimpleCommand {ExecuteDelegate = ExecuteRemoveTag};
		}

		private void RemoveTagsNotInMasterList()
		{
			// ToArray takes a snapshot, because removing items from Tags while enumerating it
			// directly would throw InvalidOperationException.
			foreach (var tag in Tags.ToArray().Where(IsNotInMasterTagList))
			{
				Tags.Remove(tag);
			}
		}

		private bool IsInMasterTagList(TagViewModel tag)
		{
			// The null check makes IsInMasterTagList, and through it CanAddTag and
			// IsNotInMasterTagList, return false for null before the master list is queried.
			return tag != null && taggingContextViewModel.MasterTagList.Contains(tag);
		}

		private void OnMasterTagListChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RemoveTagsNotInMasterList();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Tags is cleared only on an explicit dispose, and the finally block still
					// runs base.Dispose if Clear throws.
					Tags.Clear();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private bool CanAddTag(TagViewModel tag)
		{
			return !Tags.Contains(tag) && IsInMasterTagList(tag);
		}

		private bool CanAddDummyTag(DummyTagViewModel tag)
		{
			return !DummyTags.Contains(tag);
		}

		private void ExecuteAddTag(object parameter)
		{
			var tag = parameter as TagViewModel;

			if (tag == null)
			{
				// A null parameter or one that is not a TagViewModel throws; a rejected add is
				// silent because AddTag's result is discarded.
				throw new ArgumentException();
			}

			AddTag(tag);
		}

		private void ExecuteRemoveTag(object parameter)
		{
			var tag = parameter as TagViewModel;

			if (tag == null)
			{
				throw new ArgumentException();
			}

			RemoveTag(tag);
		}

		private bool IsNotInMasterTagList(TagViewModel tag)
		{
			return !IsInMasterTagList(tag);
		}
	}
}
