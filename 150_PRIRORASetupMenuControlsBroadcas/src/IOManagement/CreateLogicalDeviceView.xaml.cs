/*
 * Code-behind for a WPF view that mirrors the shared editing state of logical devices into two
 * dependency properties and passes format choices on to its view model. The constructor copies the
 * singleton's current editing flag and signal type, subscribes to its change events, and caches
 * the DataContext as the view model. Loaded subscribes again and resyncs; Unloaded unsubscribes
 * and clears the view model's domain groups. Format buttons send a format id to the view model,
 * and the exchange hold button writes the inverse of its checked state back to the singleton's
 * editing flag.
 */
using System.Windows;
using PRIRORA.IONet;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
    public partial class CreateLogicalDeviceView
    {
        /// <summary>
        /// Cached from DataContext and null whenever the DataContext is not a
        /// LogicalDevicesBuilderViewModel, which is why every call on it uses the null-conditional
        /// operator.
        /// </summary>
        private LogicalDevicesBuilderViewModel _viewModel;

        /// <summary>
        /// Mirrors the singleton's editing flag so XAML can bind to it; it stays false until the
        /// constructor copies the real value.
        /// </summary>
        public static readonly DependencyProperty IsLogicalsEditingModeEnabledProperty =
            DependencyProperty.Register("IsLogicalsEditingModeEnabled", typeof(bool), typeof(CreateLogicalDeviceView), 
                                        new PropertyMetadata(default(bool)));
        public bool IsLogicalsEditingModeEnabled
        {
            get
            {
                return (bool)GetValue(IsLogicalsEditingModeEnabledProperty);
            }
            set
            {
                SetValue(IsLogicalsEditingModeEnabledProperty, value);
            }
        }

        /// <summary>
        /// Starts as Signals.None until the constructor copies the singleton's current value.
        /// </summary>
        public static readonly DependencyProperty CurrentlyEditingSignalsProperty =
            DependencyProperty.Register("CurrentlyEditingSignals", typeof(Signals), typeof(CreateLogicalDeviceView), 
                                        new PropertyMetadata(Signals.None));
        public Signals CurrentlyEditingSignals
        {
            get
            {
                return (Signals) GetValue(CurrentlyEditingSignalsProperty);
            }
            set
            {
                SetValue(CurrentlyEditingSignalsProperty, value);
            }
        }

        public CreateLogicalDeviceView()
        {
            InitializeComponent();

            // DataContext may still be null at this point; OnDataContextChanged updates the cache
            // when it is set later.
            _viewModel = DataContext as LogicalDevicesBuilderViewModel;
            IsLogicalsEditingModeEnabled = LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabled;
            // Subscribes to a singleton; the handlers are removed on Unloaded and restored on Loaded.
            LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabledChanged += LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
            CurrentlyEditingSignals = LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals;
            LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignalsChanged += LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            DataContextChanged += OnDataContextChanged;
        }

        private void LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged(object sender, BoolValueEventArgs e)
        {
            // Null event args leave the property unchanged.
            if (e != null)
            {
                IsLogicalsEditingModeEnabled = e.BoolValue;
            }
        }

        private void LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged(object sender, EnumValueEventArgs<Signals> e)
        {
            if (e != null)
            {
                CurrentlyEditingSignals = e.EnumValue;

                // When editing switches to AES3Audio, the first accepted format is selected, so
                // AcceptedFormatIds must hold at least one entry or the indexer throws.
                if (CurrentlyEditingSignals == Signals.AES3Audio)
                {
                    _viewModel?.SetFormat(_viewModel.AcceptedFormatIds[0]);
                }
            }
        }

        private void FormatButtonClickEventHandler(object sender, RoutedEventArgs e)
        {
            // Each format button must carry a FormatDisplayWrapper as its DataContext; the asserts
            // check this before the casts.
            PriroraAssert.Assert(sender is FrameworkElement);

            var buttonContext = ((FrameworkElement)sender).DataContext;
            PriroraAssert.Assert(buttonContext is FormatDisplayWrapper);

            _viewModel?.SetFormat(((FormatDisplayWrapper)buttonContext).FormatId);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription per handler, whether the
            // constructor's subscription is still active or Unloaded has already removed it.
            LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabledChanged -= LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
            LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabledChanged += LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
            LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignalsChanged -= LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
            LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignalsChanged += LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
            // Resync, because changes made while the view was unloaded were not received.
            IsLogicalsEditingModeEnabled = LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabled;
            CurrentlyEditingSignals = LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabledChanged -= LogicalDevicesEditingStatusManager_IsEditingModeEnabledChanged;
            LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignalsChanged -= LogicalDevicesEditingStatusManager_CurrentlyEditingSignalsChanged;
            _viewModel?.ClearDomainGroups();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext keeps the previously cached view model, while a non-null value of
            // another type sets the cache to null.
            if (DataContext != null)
            {
                _viewModel = DataContext as LogicalDevicesBuilderViewModel;
            }
        }

        private void ExchangeButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            var button = sender as HoldButton;
            if (button != null)
            {
                // Editing mode is enabled when the button ends up unchecked and disabled when it
                // is checked; a sender that is not a HoldButton is ignored.
                LogicalDevicesEditingStatusManager.Instance.IsEditingModeEnabled = !(button.Checked);
            }
        }
    }
}
