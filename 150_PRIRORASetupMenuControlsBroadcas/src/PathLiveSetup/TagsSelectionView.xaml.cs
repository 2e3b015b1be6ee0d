/*
 * Code-behind for a tag list editor bound to a PathLiveTriggerTagsViewModel. Selecting a list item
 * remembers it and enables RootButton. The remove handler deletes that remembered item from the
 * view model's CurrentTags, as either a real or a dummy tag, and then clears the remembered
 * selection. Apply and undo clicks are forwarded to the view model. Each button handler does
 * nothing when DataContext is not that view model type. Two popout offset dependency properties
 * default to 0.0.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup;

namespace PRIRORA.SetupMenu.Controls.Broadcast.PathLiveSetup
{
	public partial class TagsSelectionView : UserControl
	{
		/// <summary>
		/// Tag remembered from the last list selection, or null until one is picked and again after
		/// a removal. Only DeployAddin writes it, which keeps it in step with RootButton's enabled
		/// state.
		/// </summary>
		private ITagOrDummyTagViewModel _addSelectedTag;

		public TagsSelectionView()
		{
			InitializeComponent();
			// Starts with nothing remembered, so RootButton begins disabled.
			DeployAddin(null);
		}

		/// <summary>
		/// Registered as dependency properties so markup, bindings or styles can set them; both
		/// default to 0.0.
		/// </summary>
		public static readonly DependencyProperty PopoutHorizontalOffsetProperty = DependencyProperty.Register("PopoutHorizontalOffset", typeof(double), typeof(TagsSelectionView), new PropertyMetadata(0.0));
		public static readonly DependencyProperty PopoutVerticalOffsetProperty = DependencyProperty.Register("PopoutVerticalOffset", typeof(double), typeof(TagsSelectionView), new PropertyMetadata(0.0));

		public double PopoutHorizontalOffset
		{
			get { return (double)GetValue(PopoutHorizontalOffsetProperty); }
			set { SetValue(PopoutHorizontalOffsetProperty, value); }
		}

		public double PopoutVerticalOffset
		{
			get { return (double)GetValue(PopoutVerticalOffsetProperty); }
			set { SetValue(PopoutVerticalOffsetProperty, value); }
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			PathLiveTriggerTagsViewModel mixerTriggerVm = DataContext as PathLiveTriggerTagsViewModel;
			if (mixerTriggerVm == null)
			{
				return;
			}

			if (_addSelectedTag == null)
			{
				return;
			}

			// The remembered item is either a TagViewModel or a DummyTagViewModel, and each kind
			// has its own removal call on CurrentTags. An item of any other type is left in the
			// list, but the remembered selection is still cleared below.
			TagViewModel tagViewModel = _addSelectedTag as TagViewModel;
			if (tagViewModel != null)
			{
				mixerTriggerVm.CurrentTags.RemoveTag(tagViewModel);
			}
			else
			{
				DummyTagViewModel dummyTagViewModel = _addSelectedTag as DummyTagViewModel;
				if (dummyTagViewModel != null)
				{
					mixerTriggerVm.CurrentTags.RemoveDummyTag(dummyTagViewModel);
				}
			}
			// Clears the remembered tag and disables RootButton, so a repeat click finds null
			// above and removes nothing.
			DeployAddin(null);
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			PathLiveTriggerTagsViewModel mixerTriggerVm = DataContext as PathLiveTriggerTagsViewModel;
			if (mixerTriggerVm != null)
				mixerTriggerVm.ApplyChanges();
		}

		private void UndoButton_Click(object sender, RoutedEventArgs e)
		{
			PathLiveTriggerTagsViewModel mixerTriggerVm = DataContext as PathLiveTriggerTagsViewModel;
			if (mixerTriggerVm != null)
				mixerTriggerVm.UndoChanges();
		}

		private void TagsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Only the first newly added item counts. A pure deselection with no added items, or
			// an item that does not implement the interface, leaves the previously remembered tag
			// unchanged.
			if (e.AddedItems.Count > 0)
			{
				ITagOrDummyTagViewModel item = e.AddedItems[0] as ITagOrDummyTagViewModel;
				if (item != null)
				{
					DeployAddin(item);
				}
			}
		}

		/// <summary>
		/// This is the single place that sets the remembered tag and the button state together:
		/// null disables RootButton, and any tag enables it.
		/// </summary>
		private void DeployAddin(ITagOrDummyTagViewModel addSelectedTag)
		{
			_addSelectedTag = addSelectedTag;
			RootButton.IsEnabled = _addSelectedTag != null;
		}
	}
}
