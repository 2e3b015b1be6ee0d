/*
 * Scrolls a route list to follow a RealValueViewModel supplied through the ScrollPosition
 * property. The position is mapped in proportion: Value as a fraction of Maximum becomes the same
 * fraction of the list's scrollable height. Scroll runs when the property changes, when the view
 * model's value changes, and when the list box loads and supplies its ScrollViewer. It does
 * nothing until both the view model and the ScrollViewer are present, so either may arrive first.
 */
namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows;
    using System.Windows.Controls;
    using UIFramework;
    using UtilsLib;
    using WpfCustomControls;

    /// <summary>
    /// Interaction logic for RoutesDisplay.xaml
    /// </summary>
    public partial class RoutesDisplay
    {
        public static readonly DependencyProperty ScrollPositionProperty =
            DependencyProperty.Register("ScrollPosition", 
                                        typeof(RealValueViewModel), 
                                        typeof(RoutesDisplay), 
                                        new PropertyMetadata(null, (d, e) => ((RoutesDisplay)d).ScrollPositionChanged()));
        private ScrollViewer _scrollViewer;
        private RealValueViewModel _viewModel;

        public RoutesDisplay()
        {
            InitializeComponent();
        }

        public RealValueViewModel ScrollPosition
        {
            get { return (RealValueViewModel)GetValue(ScrollPositionProperty); }
            set { SetValue(ScrollPositionProperty, value); }
        }

        /// <summary>
        /// Unsubscribes from the previous view model before subscribing to the new one, so only the
        /// current one can move the list. A null value only detaches.
        /// </summary>
        private void ScrollPositionChanged()
        {
            if (_viewModel != null)
            {
                _viewModel.ValueChanged -= ScrollPositionViewModel_ValueChanged;
                _viewModel = null;
            }

            _viewModel = ScrollPosition;
            if (_viewModel == null)
            {
                return;
            }

            _viewModel.ValueChanged += ScrollPositionViewModel_ValueChanged;
            Scroll();
        }

        private void RoutesDisplayListBox_OnLoaded(object sender, RoutedEventArgs e)
        {
            var listbox = sender as PriroraListBox;
            PriroraAssert.Assert(listbox != null);
            // The ScrollViewer is only obtained here, so any scroll request made before the list
            // box loads is skipped and then applied by the Scroll call below.
            _scrollViewer = listbox.GetScrollViewer();
            
            Scroll();
        }

        private void ScrollPositionViewModel_ValueChanged(object sender, System.EventArgs eventArgs)
        {
            Scroll();
        }

        private void Scroll()
        {
            RealValueViewModel viewmodel = _viewModel;
            if (viewmodel == null)
            {
                return;
            }

            if (_scrollViewer == null)
            {
                return;
            }

            var max = viewmodel.Maximum;
            // For example, ScrollableHeight 400, Maximum 10 and Value 5 give 400/10*5 = 200. A
            // Maximum of exactly 0 scrolls to the top instead of dividing.
            var result = max.Equals(0.0)
                             ? 0.0
                             : (_scrollViewer.ScrollableHeight/max)*viewmodel.Value;
            _scrollViewer.ScrollToVerticalOffset(result);
        }
    }
}
