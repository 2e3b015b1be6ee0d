/*
 * Shows a signal meter panel whose logic here is an overload flag polled on a shared timer. One
 * static DispatcherTimer is built by the static constructor. Each instance attaches its Tick
 * handler in Meter_OnLoaded and removes it in Meter_OnUnloaded. The view model comes from
 * DataContext, and each tick scans its bars' entries through MeterSlots.GetMeterOverload to set
 * OverloadActive. ZoomMode switches between a normal and an enlarged size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Threading;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class BroadcastOverviewSignalMeter
    {
        #region Constants

        /// <summary>
        /// Normal size is 26 wide by 58 high; zoom mode uses 52 by 135, so the width doubles while
        /// the height grows by more than double.
        /// </summary>
        private const double m_broadcastOverviewSignalMeterHeight = 58.0;
        private const double m_broadcastOverviewSignalMeterZoomModeHeight = 135.0;
        private const double m_broadcastOverviewSignalMeterWidth = 26.0;
        private const double m_broadcastOverviewSignalMeterZoomModeWidth = 52.0;

        #endregion

        #region Visual Properties

        /// <summary>
        /// Output flag written only by the tick handler; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty OverloadActiveProperty = DependencyProperty.Register("OverloadActive",
            typeof(bool), typeof(BroadcastOverviewSignalMeter), new PropertyMetadata(false));

        public bool OverloadActive
        {
            get => (bool)GetValue(OverloadActiveProperty);
            set => SetValue(OverloadActiveProperty, value);
        }

        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register("ZoomMode",
            typeof(bool), typeof(BroadcastOverviewSignalMeter), new PropertyMetadata(false, OnDimensionChanged));

        public bool ZoomMode
        {
            get => (bool)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// Being static readonly, it can only be assigned in the static constructor, which runs
        /// once before the first instance is built.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;

        private MeterViewModel _meterViewModel;

        #endregion

        public BroadcastOverviewSignalMeter()
        {
            InitializeComponent();

            DataContextChanged += OnDataContextChanged;

            // Set directly because the ZoomMode callback does not run for its default false value.
            Height = m_broadcastOverviewSignalMeterHeight;
            Width = m_broadcastOverviewSignalMeterWidth;
        }

        static BroadcastOverviewSignalMeter()
        {
            if (s_refreshTimer == null)
            {
                // Enabled at once and left running, on the dispatcher of the thread that first
                // touches this type; instances only attach and detach handlers.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                                 {
                                     Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                                     IsEnabled = true
                                 };
            }
        }

        private static void OnDimensionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var signalMeter = (BroadcastOverviewSignalMeter)s;
            signalMeter.UpdateDimensions();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A DataContext that is not a MeterViewModel, including null, leaves the previously
            // stored view model in place.
            if (DataContext is MeterViewModel vm)
            {
                _meterViewModel = vm;
            }
        }

        private void Meter_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // No removal comes before this add, so each Loaded event adds one handler and each
                // Meter_OnUnloaded removes one.
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        private void Meter_OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void UpdateDimensions()
        {
            Height = ZoomMode ? m_broadcastOverviewSignalMeterZoomModeHeight : m_broadcastOverviewSignalMeterHeight;
            Width = ZoomMode ? m_broadcastOverviewSignalMeterZoomModeWidth : m_broadcastOverviewSignalMeterWidth;
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Nothing changes until a view model with a bar list is present.
            if (_meterViewModel?.SingleMeterBars != null)
            {
                bool newOverloadActive = OverloadActive;
                bool foundOverload = false;

                // With ShowOverload off, foundOverload stays false, so an active flag is cleared
                // on this tick.
                if(_meterViewModel.ShowOverload)
                {
                    foreach (SingleMeterBarInfo meter in _meterViewModel.SingleMeterBars)
                    {
                        if (meter.MeterEntries != null)
                        {
                            foreach (MeterEntry entry in meter.MeterEntries)
                            {
                                if (MeterSlotsLib.MeterSlots.GetMeterOverload(entry))
                                {
                                    foundOverload = true;
                                    // The break leaves only the inner entry loop; later bars are
                                    // still scanned, but the result is already fixed to true.
                                    break;
                                }
                            }
                        }
                    }
                }

                // newOverloadActive holds the current value, and the property is written only when
                // the scan result differs from it.
                if (foundOverload != newOverloadActive)
                {
                    OverloadActive = foundOverload;
                }
            }
        }
    }
}
