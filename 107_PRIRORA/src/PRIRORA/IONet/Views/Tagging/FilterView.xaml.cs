using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;
using PRIRORA.IONet.ViewModels.Tagging;

namespace PRIRORA.IONet.Views.Tagging
{
    /// <summary>
    /// Shows a list of tags and a button link to remove a tag.
    /// </summary>
    public partial class FilterView : HeaderedContentControl
    {
        /// <summary>
        /// The currently selected tag.
        /// </summary>
        private TagViewModel selectedTag;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FilterView()
        {
            this.InitializeComponent();
            // Starts with no selection, so Remove is disabled until a tag is picked in the list.
            this.ChangeSelection(null);
        }

        #region Constants...

        /// <summary>
        /// Dependency property for <see cref="PopoutHorizontalOffset"/>.
        /// </summary>
        public static readonly DependencyProperty PopoutHorizontalOffsetProperty = DependencyProperty.Register("PopoutHorizontalOffset", typeof(double), typeof(FilterView), new PropertyMetadata(0.0));

        /// <summary>
        /// Dependency property for <see cref="PopoutVerticalOffset"/>.
        /// </summary>
        public static readonly DependencyProperty PopoutVerticalOffsetProperty = DependencyProperty.Register("PopoutVerticalOffset", typeof(double), typeof(FilterView), new PropertyMetadata(0.0));

        /// <summary>
        /// Dependency property for <see cref="PopoutHorizontalAlignment"/>.
        /// </summary>
        public static readonly DependencyProperty PopoutHorizontalAlignmentProperty = DependencyProperty.Register("PopoutHorizontalAlignment", typeof(HorizontalAlignment), typeof(FilterView), new PropertyMetadata(HorizontalAlignment.Right));

        #endregion

        #region Properties...

        /// <summary>
        /// Position of popout horizontal from edge of window.
        /// </summary>
        public double PopoutHorizontalOffset
        {
            get
            {
                return (double)this.GetValue(FilterView.PopoutHorizontalOffsetProperty);
            }
            set
            {
                this.SetValue(FilterView.PopoutHorizontalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Position of popout vertical from edge of window.
        /// </summary>
        public double PopoutVerticalOffset
        {
            get
            {
                return (double)this.GetValue(FilterView.PopoutVerticalOffsetProperty);
            }
            set
            {
                this.SetValue(FilterView.PopoutVerticalOffsetProperty, value);
            }
        }

        /// <summary>
        /// Horizontal alignment of the pop up.
        /// </summary>
        public HorizontalAlignment PopoutHorizontalAlignment
        {
            get
            {
                return (HorizontalAlignment)this.GetValue(FilterView.PopoutHorizontalAlignmentProperty);
            }
            set
            {
                this.SetValue(FilterView.PopoutHorizontalAlignmentProperty, value);
            }
        }

        #endregion

        #region Methods...

        /// <summary>
        /// Remove button was clicked.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // Guards the case where the button is clicked with nothing selected, since enabling
            // follows selection only.
            if (this.selectedTag == null)
            {
                return;
            }

            // Any other DataContext type makes the click do nothing, and nothing is logged.
            TagFiltersViewModel vm = this.DataContext as TagFiltersViewModel;
            if (vm != null)
            {
                // selectedTag is left unchanged here; only a SelectionChanged event replaces it.
                vm.CurrentTags.RemoveTag(this.selectedTag);
            }
        }

        /// <summary>
        /// tags list selection changed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private void TagsList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only the first newly added item is used. When the selection is cleared, AddedItems
            // is empty, the selection becomes null and Remove is disabled. An item that is not a
            // TagViewModel also counts as no selection.
            this.ChangeSelection((e.AddedItems.Count > 0) ? e.AddedItems[0] as TagViewModel : null);
        }

        /// <summary>
        /// Changes the selection.
        /// </summary>
        /// <param name="tag">The tag to select.</param>
        private void ChangeSelection(TagViewModel tag)
        {
            this.selectedTag = tag;
            // Remove is enabled exactly when a tag is held, keeping the button in step with
            // selectedTag.
            this.removeButton.IsEnabled = this.selectedTag != null;
        }

        #endregion
    }
}
