/*
 * Connects a CurrentTags editor to an assigner control that holds a set of integer tag UIDs.
 * ReloadTags turns each UID into the TagCloud's tag when the cloud knows it, and otherwise into a
 * DummyTagViewModel placeholder, then refills CurrentTags. It runs when the control's value
 * changes, when the cloud changes, or on UndoChanges. Any change to CurrentTags.AllTags sets
 * HasPendingChanges, and ApplyChanges sends the UIDs of both kinds back through RequestSetValue.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
	public class PathLiveTriggerTagsViewModel : ContainerViewModel, ILoadsInAssignerScope
	{
		public PathLiveTriggerTagsViewModel(TaggingContextViewModel taggingContext)
		{
			AddChildren(
				CurrentTags = new PathLiveTriggerTagsSetViewModel(taggingContext),
				PathLiveSourceRoutingTags = new IntHashSetAssignerControlViewModel(),
				TagCloud = new TagCloudViewModel(taggingContext.MasterTagList) {Target = CurrentTags}
			);

			PathLiveSourceRoutingTags.ValueChanged += OnRoutingTagsValueChanged;
			CurrentTags.AllTags.CollectionChanged += OnCurrentTagsChanged;
			TagCloud.TagCloudChanged += OnTagCloudChanged;
		}

		private PathLiveTriggerTagsSetViewModel currentTags;

		public PathLiveTriggerTagsSetViewModel CurrentTags
		{
			get { return currentTags; }
			set { currentTags = value; }
		}

		private TagCloudViewModel tagCloud;

		public TagCloudViewModel TagCloud
		{
			get { return tagCloud; }
			set { tagCloud = value; }
		}

		private IntHashSetAssignerControlViewModel pathLiveSourceRoutingTags;

		public IntHashSetAssignerControlViewModel PathLiveSourceRoutingTags
		{
			get { return pathLiveSourceRoutingTags; }
			private set { pathLiveSourceRoutingTags = value; }
		}

		private bool hasPendingChanges;

		public bool HasPendingChanges
		{
			get { return hasPendingChanges; }
			set
			{
				hasPendingChanges = value;
				OnPropertyChanged("HasPendingChanges");
			}
		}

		private void OnTagCloudChanged(object sender, System.EventArgs e)
		{
			ReloadTags();
		}

		private void OnCurrentTagsChanged(object sender,
			NotifyCollectionChangedEventArgs e)
		{
			HasPendingChanges = true;
		}

		private void OnRoutingTagsValueChanged(object sender, System.EventArgs e)
		{
			ReloadTags();
		}

		public void UndoChanges()
		{
			ReloadTags();
		}

		private void ReloadTags()
		{
			var uids = PathLiveSourceRoutingTags.Value;

			// The queries are lazy and run inside AddTags and AddDummyTags; with UIDs {5, 9} and a
			// cloud that knows only 5, Tags gets tag 5 and DummyTags gets a placeholder for 9.
			var tags = from c in uids where TagCloud.GetTagWithUid(c) != null select TagCloud.GetTagWithUid(c);
			var dummies = from c in uids
				where TagCloud.GetTagWithUid(c) == null
				select new DummyTagViewModel(c);

			CurrentTags.Tags.Clear();
			CurrentTags.AddTags(tags);

			CurrentTags.DummyTags.Clear();
			CurrentTags.AddDummyTags(dummies);

			CurrentTags.AllTags.Clear();
			CurrentTags.RebuildAllTags();

			// This must come last, because clearing and rebuilding AllTags fires
			// OnCurrentTagsChanged, which sets HasPendingChanges to true.
			HasPendingChanges = false;
		}

		public void ApplyChanges()
		{
			var tagCodes = from t in CurrentTags.Tags select t.Uid;
			var dummyCodes = from d in CurrentTags.DummyTags select d.UidPlaceholder;

			// Union removes duplicates, so a UID that is both a tag Uid and a placeholder is sent
			// only once.
			PathLiveSourceRoutingTags.RequestSetValue(new HashSet<int>(tagCodes.Union(dummyCodes)));
		}

		public void LoadInScope(AssignerScope assignerScope)
		{
			// Children load in the same scope, and then the UID-set control is bound by the name
			// "PathLiveSourceRoutingTags".
			LoadAllScopedChildren(assignerScope);

			assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
			{
				{PathLiveSourceRoutingTags, "PathLiveSourceRoutingTags"}
			});
		}
	}
}
