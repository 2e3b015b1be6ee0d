/*
 * MultiListView subclass that adds a UseLabels dependency property, false by default, and forwards
 * selection changes from a range-selection children list box to the range selector of its data
 * context.
 */
namespace PRIRORA.Routing.Views.Broadcast
{
    using System.Windows;
    using System.Windows.Controls;
    using WpfCustomControls;

    public partial class RoutingDomainListsView : MultiListView
    {
        public static readonly DependencyProperty UseLabelsProperty =
            DependencyProperty.Register("UseLabels", typeof (bool), typeof (RoutingDomainListsView),
                new PropertyMetadata(false));

        public bool UseLabels
        {
            get { return (bool) GetValue(UseLabelsProperty); }
            set { SetValue(UseLabelsProperty, value); }
        }

        public RoutingDomainListsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when DataContext is not a QueryResultsViewModel. Otherwise it passes both
        /// the added and removed items, so the range selector receives the full change.
        /// </summary>
        public void RangeSelectionChildrenListBox_SelectionChanged(object sender,
            SelectionChangedEventArgs args)
        {
            (DataContext as ViewModels.QueryResultsViewModel)
                ?.RangeSelector.HandleRangeChildrenListSelections(args.AddedItems, args.RemovedItems);
        }

    }
}
