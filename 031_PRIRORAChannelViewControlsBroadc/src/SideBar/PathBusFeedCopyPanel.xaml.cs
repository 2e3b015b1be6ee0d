/*
 * A side-bar control where the user picks source regularities and asks the view model to copy bus
 * feeds from them. Each source button carries its regularity in an attached property, and that
 * value is cached in a dictionary when the button loads. A button is enabled only when the view
 * model reports that its regularity can bus-route to the copy source, and it is unchecked when
 * disabled. The panel follows the view model's change event from load or data-context change until
 * unload, re-evaluating every cached button each time, and Apply sends the regularities of the
 * checked, enabled buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.ChannelCopy;
using PRIRORA.WpfCustomControls;
using PRIRORA.ChannelView.Controls.Common;


namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    /// <summary>
    /// Interaction logic for PathBusFeedCopyPanel.xaml
    /// </summary>
    public partial class PathBusFeedCopyPanel : UserControl
    {
        /// <summary>
        /// The view model whose event is currently handled; null means no subscription, which stops
        /// SubscribeToViewModel from attaching a second handler.
        /// </summary>
        private PathListLinkingAndCopyingViewModel _subscribedViewModel;

        /// <summary>
        /// Only buttons that have raised Loaded are keys here, so a button not yet loaded takes no
        /// part in enabling, selection or the copy request.
        /// </summary>
        private readonly Dictionary<PriroraButton, AssignerRegularity> _busRoutingSourceToggleRegularities = new Dictionary<PriroraButton, AssignerRegularity>();

        /// <summary>
        /// Set on each source button to mark the regularity it stands for.
        /// </summary>
        public static readonly DependencyProperty
            BusRoutingSourceRegularityProperty =
                DependencyProperty.RegisterAttached(
                    "BusRoutingSourceRegularity",
                    typeof (AssignerRegularity),
                    typeof (PathBusFeedCopyPanel),
                    new PropertyMetadata (default(AssignerRegularity)));


        /// <summary>
        /// Wiring both data-context and load events lets the subscription follow a replaced view
        /// model as well as the control leaving and re-entering the tree.
        /// </summary>
        public PathBusFeedCopyPanel()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private PathListLinkingAndCopyingViewModel ViewModel
        {
            get { return DataContext as PathListLinkingAndCopyingViewModel; }
        }

        /// <summary>
        /// Evaluated lazily on each enumeration, so ApplyButton_Click takes a ToList snapshot at
        /// click time.
        /// </summary>
        public IEnumerable<AssignerRegularity> SelectedBusFeedSourceRegularities
        {
            get
            {
                return EnabledBusRoutingSourceRegularityButtons
                    .Where(toggle => toggle.Checked)
                    .Select(GetToggleRegularity);
            }
        }

        private IEnumerable<PriroraButton> EnabledBusRoutingSourceRegularityButtons
        {
            get
            {
                return _busRoutingSourceToggleRegularities
                    .Keys.Where(toggle => toggle.IsEnabled)
                    .AsEnumerable();
            }
        }

        public static void SetBusRoutingSourceRegularity(DependencyObject element, AssignerRegularity value)
        {
            element.SetValue(BusRoutingSourceRegularityProperty, value);
        }

        public static AssignerRegularity GetBusRoutingSourceRegularity(DependencyObject element)
        {
            return (AssignerRegularity)element.GetValue(BusRoutingSourceRegularityProperty);
        }

        /// <summary>
        /// Cache static dependency properties
        /// </summary>
        /// <param name="toggle"></param>
        private void CacheToggleRegularity(PriroraButton toggle)
        {
            // A button already cached keeps its first regularity, so a later Loaded does not
            // reread the attached property.
            if (_busRoutingSourceToggleRegularities.ContainsKey(toggle))
            {
                return;
            }
            
            AssignerRegularity regularity = GetBusRoutingSourceRegularity(toggle);

            _busRoutingSourceToggleRegularities[toggle] = regularity;
        }
        private void UpdateToggleEnabled(PriroraButton toggle)
        {
            AssignerRegularity regularity;
            // Without a view model or a cached entry the button's enabled and checked state is
            // left untouched.
            if ((ViewModel != null) &&
                _busRoutingSourceToggleRegularities.TryGetValue(toggle, out regularity))
            {
                toggle.IsEnabled = ViewModel.RegularityCanBusRouteToCopySource(regularity);
                if (toggle.IsEnabled == false)
                {
                    // Clearing the check means a button that is disabled and later enabled again
                    // starts unchecked.
                    toggle.Checked = false;
                }
            }
        }


        private void UpdateAllTogglesEnabled()
        {
            foreach (PriroraButton toggle in _busRoutingSourceToggleRegularities.Keys)
            {
                UpdateToggleEnabled(toggle);
            }
        }


        #region manage view model property changes

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Detaching first matters: SubscribeToViewModel skips while a subscription exists, so
            // subscribing before unsubscribing would leave the panel on the old view model.
            UnsubscribeFromViewModel();
            SubscribeToViewModel();
        }
        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // Reattaches after an Unloaded; if DataContextChanged already subscribed, this does
            // nothing.
            SubscribeToViewModel();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            UnsubscribeFromViewModel();
        }


        private void ViewModel_BusFeedCopySourceRegularitiesChanged(object sender, EventArgs eventArgs)
        {
            UpdateAllTogglesEnabled();
        }


        #endregion

        #region manage bus feed source button property changes

        private void BusFeedSourceButton_Loaded(object sender, RoutedEventArgs e)
        {
            var toggle = sender as PriroraButton;
            // Caching must come first because UpdateToggleEnabled looks the regularity up in the
            // dictionary.
            CacheToggleRegularity(toggle);
            UpdateToggleEnabled(toggle);
        }

        private void BusFeedSourceButton_Click(object sender, RoutedEventArgs e)
        {
            (sender as PriroraButton).Checked = !(sender as PriroraButton).Checked;
        }

        /// <summary>
        /// Inverts each enabled button; for example enabled A checked and B unchecked become A
        /// unchecked and B checked, while disabled buttons stay unchecked.
        /// </summary>
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (PriroraButton toggle in EnabledBusRoutingSourceRegularityButtons)
            {
                toggle.Checked = !toggle.Checked;
            }
        }

        private void SetAllButton_Click(object sender, RoutedEventArgs e)
        {
            // Only enabled, unchecked buttons are touched, so disabled buttons stay unchecked.
            foreach (
                PriroraButton button in
                    EnabledBusRoutingSourceRegularityButtons.Where(toggle => toggle.Checked == false))
            {
                // set all toggle buttons to checked
                button.Checked = true;
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            var busFeedCopyViewModel = DataContext as PathListLinkingAndCopyingViewModel;
            // With no matching view model the click does nothing.
            if (busFeedCopyViewModel != null)
            {
                busFeedCopyViewModel.BusFeedCopy.RequestCopy(SelectedBusFeedSourceRegularities.ToList());
            }
        }

        #endregion


        /// <summary>
        /// Track changes to regularity status
        /// </summary>
        private void SubscribeToViewModel()
        {
            var viewModel = ViewModel;
            if ((viewModel != null) && _subscribedViewModel == null)
            {
                viewModel.BusFeedCopySourceRegularitiesChanged += ViewModel_BusFeedCopySourceRegularitiesChanged;
                // Runs the handler at once so the buttons match the new view model without waiting
                // for its first change event.
                ViewModel_BusFeedCopySourceRegularitiesChanged(this, EventArgs.Empty);
                _subscribedViewModel = viewModel;
            }
        }
        private void UnsubscribeFromViewModel()
        {
            if (_subscribedViewModel != null)
            {
                _subscribedViewModel.BusFeedCopySourceRegularitiesChanged -= ViewModel_BusFeedCopySourceRegularitiesChanged;
                _subscribedViewModel = null;
            }
        }

        private AssignerRegularity GetToggleRegularity(PriroraButton toggle)
        {
            // The indexer throws for an uncached button; callers pass only buttons taken from this
            // dictionary's keys.
            return _busRoutingSourceToggleRegularities[toggle];
        }
    }
}
