/*
 * Binds a path collection view model to a list of path instance controls, and checks the requests
 * those controls raise before changing the model. The control keeps the DataContext in
 * mPathCollViewModel and hooks its PathInstancesVisibleChanged event only while loaded. It tracks
 * the hooked instance separately, so it can unhook it on unload or when the DataContext changes.
 * Mouse and touch presses mark the collection as the current selection, and selecting a list item
 * forwards that item's path instance to the view model. Format and DSP requests from child
 * controls are checked with ExceedsAllowance first, and a refused request leaves the model
 * unchanged.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.VirtualKeyboard;
using PRIRORA.ViewModel.ConsoleConfig;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ConsoleConfiguration
{
	/// <summary>
	/// Interaction logic for PathCollectionConfigurationControl.xaml
	/// </summary>
	public partial class PathCollectionConfigurationControl : UserControl
	{
		/// <summary>
		/// Current DataContext as a path collection, reset on every DataContext change and used by
		/// all handlers below.
		/// </summary>
		private PathCollectionViewModel mPathCollViewModel;

		/// <summary>
		/// The instance whose event is hooked right now, or null; it is what unsubscribing detaches
		/// from, and it can differ from mPathCollViewModel until the next resubscribe.
		/// </summary>
		private PathCollectionViewModel mSubscribedPathCollViewModel;

		public PathCollectionConfigurationControl()
		{
			InitializeComponent();

			DataContextChanged += OnDataContextChanged;

			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		private void SubscribeToDataContextEvents()
		{
			var pathCollViewModel = DataContext as PathCollectionViewModel;
			// The null check on mSubscribedPathCollViewModel stops a repeated Loaded or
			// DataContext change from adding the handler twice.
			if (pathCollViewModel != null && mSubscribedPathCollViewModel == null)
			{
				pathCollViewModel.PathInstancesVisibleChanged += PathCollectionDataContextOnPathInstancesVisibleChanged;
				mSubscribedPathCollViewModel = pathCollViewModel;
			}
		}

		private void UnSubscribeFromDataContextEvents()
		{
			if (mSubscribedPathCollViewModel != null)
			{
				mSubscribedPathCollViewModel.PathInstancesVisibleChanged -= PathCollectionDataContextOnPathInstancesVisibleChanged;
				mSubscribedPathCollViewModel = null;
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
		{
			mPathCollViewModel = DataContext as PathCollectionViewModel;
			PriroraAssert.Assert(mPathCollViewModel != null);

			// Unsubscribing first clears mSubscribedPathCollViewModel; otherwise the subscribe
			// guard would skip hooking the new view model.
			UnSubscribeFromDataContextEvents();
			SubscribeToDataContextEvents();
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			// Re-hooks after Unloaded removed the handler; if it is already hooked, the guard
			// makes this do nothing.
			SubscribeToDataContextEvents();
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			UnSubscribeFromDataContextEvents();
		}

		private void PathCollectionDataContextOnPathInstancesVisibleChanged(object sender, System.EventArgs eventArgs)
		{
			// Copies the model's flag onto the ListClipPaths toggle, so the toggle follows changes
			// made elsewhere.
			ListClipPaths.Checked = mPathCollViewModel.PathInstancesVisible;
		}

		private void TogglePathListVisibility(object sender, RoutedEventArgs e)
		{
			mPathCollViewModel.PathInstancesVisible = !mPathCollViewModel.PathInstancesVisible;
		}

		private void PathCollectionConfigurationControl_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			UpdateSelectedListBoxItem();
		}

		private void PathCollectionConfigurationControl_OnPreviewTouchDown(object sender, TouchEventArgs e)
		{
			// Touch is ignored unless ProcessUtil.ShouldHandleTouchEvents allows it, while mouse
			// presses always update the selection.
			if (!ProcessUtil.ShouldHandleTouchEvents)
			{
				return;
			}
			UpdateSelectedListBoxItem();
		}

		private void UpdateSelectedListBoxItem()
		{
			mPathCollViewModel.SetAsCurrentSelectedPathCollection();
		}

		private void ListBoxItem_OnUnselected(object sender, RoutedEventArgs e)
		{
			//try to preserve the selected ListBoxItem after default selection happen.
			if (PathInstancesListBox.Items.Contains(mPathCollViewModel.SelectedPathInstance))
			{
				// Restores the selection only while the view model's selected instance is still
				// one of the list's items.
				PathInstancesListBox.SelectedItem = mPathCollViewModel.SelectedPathInstance;
			}
		}

		private void ListBoxItem_OnSelected(object sender, RoutedEventArgs e)
		{
			CopyOptions(sender);
		}

		private void ListBoxItem_OnReselected(object sender, RoutedEventArgs e)
		{
			CopyOptions(sender);
		}

		private void CopyOptions(object pathItem)
		{
			// The sender is the list item container, whose DataContext holds the path instance;
			// any other sender or item type is ignored.
			var pathInstance = (pathItem as CapturingListBoxItem)?.DataContext as PathInstanceViewModel;
			if (pathInstance == null)
			{
				return;
			}
			DisplayEditOptions(pathInstance);
		}

		private void DisplayEditOptions(PathInstanceViewModel pathInstance)
		{
			mPathCollViewModel.SetSelectedPathInstance(pathInstance);
		}

		private void NewPathInstanceControl_OnNewPathAdded(object sender, System.EventArgs e)
		{
			var newPathInstanceControl = sender as NewPathInstanceControl;
			if (newPathInstanceControl == null)
			{
				return;
			}

			var formatIdValueEventArgs = e as FormatIdValueEventArgs;
			if (formatIdValueEventArgs == null)
			{
				return;
			}

			// Stays at the default BusFeedPoint when the collection's path type has no feed point.
			var requestingFeedPoint = default(BusFeedPoint);

			if (mPathCollViewModel.PathsType.HasFeedPoint)
			{
				// The feed point is read from the DataContext of the new-path control's feed
				// button; if that is not a BusFeedPoint, no path is added.
				object busFeedPointData = newPathInstanceControl.FeedTypePopupButton.DataContext;
				if (!(busFeedPointData is BusFeedPoint))
				{
					return;
				}
				requestingFeedPoint = (BusFeedPoint) busFeedPointData;
			}

			//Add the path with its own route info. Note: can add path to any feed point
			if (mPathCollViewModel.AddSinglePath(requestingFeedPoint, formatIdValueEventArgs.FormatIdValue))
			{
				//auto scroll to bottom
				PathInstancesListBox.GetScrollViewer().ScrollToBottom();
			}
		}

		private void PathInstanceControl_OnRequestLocalFormatChange(object sender, System.EventArgs e)
		{
			var newFormatIdEventArgs = e as FormatIdValueEventArgs;
			if (newFormatIdEventArgs == null)
			{
				return;
			}

			var pathInstanceControl = sender as PathInstanceControl;
			if (pathInstanceControl == null)
			{
				return;
			}

			var pathInstance = pathInstanceControl.DataContext as PathInstanceViewModel;
			if (pathInstance == null)
			{
				return;
			}

			var formatId = newFormatIdEventArgs.FormatIdValue;

			// Change in bus count between the requested and current formats: going from 2 to 6
			// components gives 4, and from 6 to 2 gives -4. Both ExceedsAllowance arguments are
			// built from this value.
			var requestedBuses = formatId.NumComponents;
			var prevRequestedBuses = pathInstance.Format.NumComponents;
			var deltaReqBuses = requestedBuses - prevRequestedBuses;

			// When CanCreatePaths is false, the delta is passed twice. Otherwise the second
			// argument is 0 if HasNoDsp is true, and the delta if HasNoDsp is false or unset.
			if (!mPathCollViewModel.CanCreatePaths)
			{
				//this is editing item, just check if setting new format exceed limit
				if (mPathCollViewModel.ExceedsAllowance(deltaReqBuses, deltaReqBuses, false))
				{
					// exceeds the limit, refresh radioButton to previous format id.
					pathInstanceControl.RefreshRadioButtons(pathInstance.Format);
					// On refusal, RefreshRadioButtons gets the old format so the child can uncheck
					// the button just clicked, and SetLocalFormat is skipped.
					return;
				}
			}
			else if (pathInstance.HasNoDsp.HasValue && pathInstance.HasNoDsp.Value)
			{
				//in add mode, check if include dsp, if so, consider the limit together with dsp
				if (mPathCollViewModel.ExceedsAllowance(deltaReqBuses, 0, false))
				{
					// exceeds the limit, refresh radioButton to previous format id.
					pathInstanceControl.RefreshRadioButtons(pathInstance.Format);
					return;
				}
			}
			else if (mPathCollViewModel.ExceedsAllowance(deltaReqBuses, deltaReqBuses, false))
			{
				// exceeds the limit, refresh radioButton to previous format id.
				pathInstanceControl.RefreshRadioButtons(pathInstance.Format);
				return;
			}

			pathInstance.SetLocalFormat(formatId);
		}

		private void PathInstanceControl_OnRequestLocalDspEnabledChange(object sender, System.EventArgs e)
		{
			var boolValueEventArgs = e as BoolValueEventArgs;
			if (boolValueEventArgs == null)
			{
				return;
			}

			var pathInstanceControl = sender as PathInstanceControl;
			if (pathInstanceControl == null)
			{
				return;
			}

			var pathInstance = pathInstanceControl.DataContext as PathInstanceViewModel;
			if (pathInstance == null)
			{
				return;
			}

			// Buses a DSP would use: the format's component count when formatted, otherwise 1.
			var newDspUsedBusCount = pathInstance.IsFormatted ? pathInstance.Format.NumComponents : 1;

			// Only enabling is checked against the allowance; disabling always reaches
			// ToggleDspAllocation.
			if (boolValueEventArgs.BoolValue)
			{
				if (mPathCollViewModel.ExceedsAllowance(0, newDspUsedBusCount, false))
				{
					// On refusal, ReNotifyHasNoDspProperty is called instead of toggling, so the
					// allocation stays as it was.
					pathInstance.ReNotifyHasNoDspProperty();
					return;
				}
			}

			pathInstance.ToggleDspAllocation();
		}

		private void PathInstanceControl_OnRequestFindPreviousPath(object sender, System.EventArgs e)
		{
			var previousOrNextEventArgs = e as PrevNextEventArgs;
			if (previousOrNextEventArgs != null)
			{
				// The handler writes its result into the event args, which the raising
				// PathInstanceControl returns to its caller.
				previousOrNextEventArgs.PreviousOrNextTextBox = FindPreviousOrNextPath(sender, true);
			}
		}

		private void PathInstanceControl_OnRequestFindNextPath(object sender, System.EventArgs e)
		{
			var previousOrNextEventArgs = e as PrevNextEventArgs;
			if (previousOrNextEventArgs != null)
			{
				previousOrNextEventArgs.PreviousOrNextTextBox = FindPreviousOrNextPath(sender, false);
			}
		}

		private PathInstanceControl FindPreviousOrNextPath(object pathInstanceControl, bool findPrevious)
		{
			var currentControl = pathInstanceControl as PathInstanceControl;
			if (currentControl == null)
			{
				return null;
			}
			var itemContainerGenerator = PathInstancesListBox.ItemContainerGenerator;
			// Finds the sender's list index through the container generated for its path view
			// model.
			var container = itemContainerGenerator?.ContainerFromItem(currentControl.DataContext);
			var currentIndex = itemContainerGenerator.IndexFromContainer(container);
			// Example with 3 items: asking for next from index 2 hits limit 2 and returns null,
			// while asking for previous from index 2 yields item 1.
			var limitIndex = findPrevious ? 0 : PathInstancesListBox.Items.Count - 1;
			if (currentIndex == limitIndex)
			{
				return null;
			}
			var pathViewModel = findPrevious
				? PathInstancesListBox.Items[currentIndex - 1] as PathInstanceViewModel
				: PathInstancesListBox.Items[currentIndex + 1] as PathInstanceViewModel;
			// The neighbour becomes the view model's selected path instance before its control is
			// looked up.
			mPathCollViewModel?.SetSelectedPathInstance(pathViewModel);
			return FindPath(pathViewModel);
		}

		private PathInstanceControl FindPath(PathInstanceViewModel pathViewModel)
		{
			if (pathViewModel == null)
			{
				return null;
			}

			// Scrolling the item into view first lets its control appear among the list box's
			// visual children searched below.
			PathInstancesListBox.ScrollIntoView(pathViewModel);

			// Returns null when no PathInstanceControl among the visual children has this view
			// model as its DataContext.
			return PathInstancesListBox.GetVisualChildren<PathInstanceControl>().FirstOrDefault(control => control.DataContext == pathViewModel);
		}
	}
}
