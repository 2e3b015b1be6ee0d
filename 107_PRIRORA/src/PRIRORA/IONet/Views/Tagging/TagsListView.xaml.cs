/*
 * Code-behind for a tag list view with two tag list boxes. The two filter handlers split the tags
 * between them by IsTopLevel. Only one list box counts as focused at a time: changing focus clears
 * the old box's selection, selects the first item of the new one, and sets the delete button's
 * enabled state from the selected tag. The DataContext is expected to be a
 * TaggingContextViewModel, and the TagCloud is rebuilt from its MasterTagList on every DataContext
 * change and disposed on unload. Drag-drop moves, delete, sort and add-tag actions are forwarded
 * to that view model's async methods, which are called without awaiting.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using IONet.Views;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;
using PRIRORA.WpfCustomControls.PriroraDragDrop;

namespace PRIRORA.IONet.Views.Tagging
{
    public partial class TagsListView : HeaderedContentControl
    {
        /// <summary>
        /// The change callback sends every new value to OnFocusedListBoxChanged, so focus side
        /// effects happen wherever the property is set.
        /// </summary>
        public static readonly DependencyProperty FocusedTagsListBoxProperty = DependencyProperty.Register(nameof(FocusedTagsListBox), typeof(ListBox), typeof(TagsListView), new PropertyMetadata(null, (dependencyObject, args) => ((TagsListView)dependencyObject).OnFocusedListBoxChanged(args)));
        public static readonly DependencyProperty TagCloudProperty = DependencyProperty.Register(nameof(TagCloud), typeof(TagCloudViewModel), typeof(TagsListView), new PropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty MoveDropCommandProperty = DependencyProperty.Register(nameof(MoveDropCommand), typeof(DropCommand), typeof(TagsListView), new PropertyMetadata((object)null));

        private CreateTagPopup _createTagPopup;

        public TagsListView()
        {
            InitializeComponent();
            // Each view builds its own command so the command can reach this instance's
            // DataContext through MoveDrop.
            MoveDropCommand = new DropCommand(MoveDrop, CanMoveDrop);
            // These three subscriptions are removed again in OnUnloaded.
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public ListBox FocusedTagsListBox
        {
            get => (ListBox)GetValue(FocusedTagsListBoxProperty);
            set => SetValue(FocusedTagsListBoxProperty, value);
        }

        protected void OnFocusedListBoxChanged(DependencyPropertyChangedEventArgs args)
        {
            var lastListBox = args.OldValue as ListBox;
            var focusedListBox = args.NewValue as ListBox;
            // The Equals check stops a re-set of the same list box from wiping its own selection.
            if (lastListBox != null && !lastListBox.Equals(focusedListBox))
            {
                lastListBox.UnselectAll();
            }

            // The first item is chosen only when nothing is selected, so an existing selection
            // survives refocusing. An empty list stays unselected, which leaves the delete button
            // disabled.
            if (focusedListBox != null && focusedListBox.Items.Count > 0 && focusedListBox.SelectedIndex < 0)
            {
                focusedListBox.SelectedIndex = 0;
            }

            UpdateButtonStates();
        }

        public TagCloudViewModel TagCloud
        {
            get => (TagCloudViewModel)GetValue(TagCloudProperty);
            set => SetValue(TagCloudProperty, value);
        }

        public DropCommand MoveDropCommand
        {
            get => (DropCommand)GetValue(MoveDropCommandProperty);
            set => SetValue(MoveDropCommandProperty, value);
        }

        /// <summary>
        /// A drop is allowed only when both parameters are exactly TagViewModel (GetType equality
        /// rejects subclasses) and are different instances, so dropping a tag onto itself is
        /// refused.
        /// </summary>
        private static bool CanMoveDrop(object sender, DropCommandArgs e)
        {
            var canRun = false;
            if (e.SourceDropCommandParameter.GetType() == typeof(TagViewModel) && e.TargetDropCommandParameter.GetType() == typeof(TagViewModel))
            {
                var sourceTag = (TagViewModel)e.SourceDropCommandParameter;
                var targetTag = (TagViewModel)e.TargetDropCommandParameter;
                if (sourceTag != targetTag)
                {
                    canRun = true;
                }
            }

            return canRun;
        }

        private void MoveDrop(object sender, DropCommandArgs e)
        {
            var taggingContextViewModel = TaggingContextViewModel;
            if (taggingContextViewModel != null)
            {
                if (e.SourceDropCommandParameter.GetType() == typeof(TagViewModel) && e.TargetDropCommandParameter.GetType() == typeof(TagViewModel))
                {
                    var sourceTag = (TagViewModel)e.SourceDropCommandParameter;
                    var targetTag = (TagViewModel)e.TargetDropCommandParameter;
                    // The target's position in MasterTagList becomes the new index. Dropping onto
                    // the tag at index 3 passes 3. If the target is not in the list, IndexOf gives
                    // -1 and that value is passed on as is.
                    var iTarget = taggingContextViewModel.MasterTagList.IndexOf(targetTag);
                    taggingContextViewModel.MoveTagAsync(sourceTag.Value, iTarget);
                }
            }
        }

        /// <summary>
        /// Returns null silently when there is no DataContext, but logs an error and returns null
        /// when the DataContext has the wrong type.
        /// </summary>
        private TaggingContextViewModel TaggingContextViewModel
        {
            get
            {
                var dataContext = DataContext;
                if (dataContext == null)
                {
                    return null;
                }

                var taggingContextViewModel = dataContext as TaggingContextViewModel;
                if(taggingContextViewModel == null)
                {
                    ViewsTrace.Source.TraceEvent(TraceEventType.Error, 0, "DataContext is {0} but expected {1}.", dataContext.GetType(), typeof(TaggingContextViewModel));
                    return null;
                }

                return taggingContextViewModel;
            }
        }

        private TagViewModel SelectedTag => FocusedTagsListBox == null ? null : FocusedTagsListBox.SelectedItem as TagViewModel;

        /// <summary>
        /// TagCloud is set to null after Dispose so that a later DataContext change or unload does
        /// not dispose the same cloud twice.
        /// </summary>
        private void DisposeTagCloud()
        {
            if (TagCloud != null)
            {
                TagCloud.Dispose();
                TagCloud = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // The old cloud is disposed before the check, so a DataContext of the wrong type
            // leaves TagCloud null.
            DisposeTagCloud();

            var taggingContextViewModel = TaggingContextViewModel;
            if (taggingContextViewModel == null)
            {
                return;
            }

            TagCloud = new TagCloudViewModel(taggingContextViewModel.MasterTagList);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Setting the focused box runs the change callback, which selects the first top-level
            // tag. UpdateButtonStates is still called directly because the callback does not fire
            // if the property already holds this list box.
            FocusedTagsListBox = topLevelTagsListBox;
            generalTagsListBox.UnselectAll();
            UpdateButtonStates();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DisposeTagCloud();
            DataContextChanged -= OnDataContextChanged;
            Loaded -= OnLoaded;
            Unloaded -= OnUnloaded;
        }

        private void AddTagButton_Click(object sender, RoutedEventArgs e)
        {
            // Only one popup exists at a time. Clicks while it is open do nothing, and the Closed
            // handler clears the field so the next click can create a new one.
            if (_createTagPopup == null)
            {
                _createTagPopup = new CreateTagPopup
                {
                    DataContext = TaggingContextViewModel,
                    Placement = PlacementMode.Center,
                    PlacementTarget = Application.Current.MainWindow,
                    IsOpen = true,
                };

                _createTagPopup.Closed += CreateTagPopupOnClosed;
            }
        }

        private void CreateTagPopupOnClosed(object sender, EventArgs eventArgs)
        {
            _createTagPopup = null;
        }

        private void UpdateButtonStates()
        {
            deleteSelectedTagButton.IsEnabled = SelectedTag != null;
        }

        /// <summary>
        /// Deletion runs when the hold is released, not on a plain click.
        /// </summary>
        private void DeleteSelectedTagButton_HoldReleased(object sender, RoutedEventArgs e)
        {
            DeleteSelectedTag();
        }

        private void DeleteSelectedTag()
        {
            var tagViewModel = SelectedTag;
            if (tagViewModel != null && TaggingContextViewModel != null)
            {
                TaggingContextViewModel.DeleteTagAsync(tagViewModel.Value);
            }
        }

        private void SortTopLevelTagsButton_Click(object sender, RoutedEventArgs e)
        {
            var taggingContextViewModel = TaggingContextViewModel;
            if(taggingContextViewModel != null)
            {
                // The top-level button sets the first flag and the general button at the matching
                // call sets the second.
                taggingContextViewModel.SortTagsAsync(true, false);
            }
        }

        private void SortGeneralTagsButton_Click(object sender, RoutedEventArgs e)
        {
            var taggingContextViewModel = TaggingContextViewModel;
            if (taggingContextViewModel != null)
            {
                taggingContextViewModel.SortTagsAsync(false, true);
            }
        }

        private void TagsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonStates();
        }

        /// <summary>
        /// Focus follows whichever list box last received an input-up event.
        /// </summary>
        private void TagsListBox_OnInputUp(object sender, InputEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                FocusedTagsListBox = listBox;
            }
        }

        private void DraggableTagsScrollViewer_OnPreviewTouchMove(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            // While either list box reports a drag in progress, the touch move is marked handled
            // so that the drag gesture is not routed further.
            if ((bool)topLevelTagsListBox.GetValue(PriroraDragDrop.IsDragOccurringProperty) || (bool)generalTagsListBox.GetValue(PriroraDragDrop.IsDragOccurringProperty))
            {
                e.Handled = true;
            }
        }

        private void FilteredTopLevelTags_OnFilter(object sender, FilterEventArgs e)
        {
            var tagViewModel = e.Item as TagViewModel;
            // Items that are not TagViewModel keep the default Accepted value of true, so they
            // appear in this view.
            if (tagViewModel == null)
            {
                return;
            }

            e.Accepted = tagViewModel.IsTopLevel;
        }

        private void FilteredGeneralTags_OnFilter(object sender, FilterEventArgs e)
        {
            var tagViewModel = e.Item as TagViewModel;
            // As in the top-level filter, non-tag items keep Accepted at true, so they appear in
            // both views.
            if (tagViewModel == null)
            {
                return;
            }

            e.Accepted = !tagViewModel.IsTopLevel;
        }
        private void TagsListView_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the view closes any open popup, and its Closed handler then clears
            // _createTagPopup.
            if (!IsVisible && _createTagPopup != null)
            {
                _createTagPopup.IsOpen = false;
            }
        }
    }
}
