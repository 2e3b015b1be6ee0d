/*
 * Drives a small gate indicator whose colour and opacity follow the first meter bar it is given.
 * All instances share one static DispatcherTimer, created and enabled by the first constructor.
 * Each instance attaches its own Tick handler while loaded and visible, and detaches it when
 * unloaded or hidden. On each tick, and on load, visibility or bar changes, the level object is
 * refreshed. UpdateMeter then maps its open, transition and closed intensities to a brush and an
 * opacity, while ZoomMode swaps between a normal and a doubled size.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Represents a gate meter
    /// </summary>
    public partial class BroadcastOverviewGateMeter
    {
        #region Constants

        /// <summary>
        /// Normal size is 11 wide by 9 high with an 11 left margin; zoom mode doubles all three to
        /// 22 wide by 18 high with a 22 left margin.
        /// </summary>
        private const double BroadcastOverviewGateMeterHeight = 9.0;
        private const double BroadcastOverviewGateMeterZoomModeHeight = 18.0;
        private const double BroadcastOverviewGateMeterWidth = 11.0;
        private const double BroadcastOverviewGateMeterZoomModeWidth = 22.0;

        #endregion

        #region Private Variables

        /// <summary>
        /// One timer serves every gate meter, on the dispatcher of the thread that built it; it is
        /// created once and left running, and instances only attach and detach Tick handlers.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;

        private readonly Thickness BroadcastOverviewGateMeterMargin = new Thickness(11.0, 0.0, 0.0, 0.0);
        private readonly Thickness BroadcastOverviewGateMeterZoomModeMargin = new Thickness(22.0, 0.0, 0.0, 0.0);

        #endregion

        #region Visual Properties

        /// <summary>
        /// Assigning a new list reruns UpdateMeterBars, which shows or hides the control and
        /// reloads the level source; adding items to the same list instance raises no change, so a
        /// new list must be assigned.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register("SingleMeterBars",
            typeof (System.Collections.Generic.List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>), typeof (BroadcastOverviewGateMeter), new PropertyMetadata(
            (dep, e) =>
            {
                var tbar = (BroadcastOverviewGateMeter) dep;
                tbar.UpdateMeterBars();
            }));

        public System.Collections.Generic.List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get => (System.Collections.Generic.List<DisplayUtils.MeterFormatConverter.SingleMeterBarInfo>) GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        /// <summary>
        /// UpdateMeter writes one of OpenBrush, TransitionBrush or ClosedBrush into this property;
        /// it has no change callback of its own.
        /// </summary>
        public static readonly DependencyProperty MeterBackgroundBrushProperty =
            DependencyProperty.Register("MeterBackgroundBrush", typeof (Brush),
                                        typeof (BroadcastOverviewGateMeter),
                                        new PropertyMetadata(null));

        public Brush MeterBackgroundBrush
        {
            get => (Brush) GetValue(MeterBackgroundBrushProperty);
            set => SetValue(MeterBackgroundBrushProperty, value);
        }

        public static readonly DependencyProperty OpenBrushProperty =
            DependencyProperty.Register("OpenBrush", typeof (Brush), typeof (BroadcastOverviewGateMeter), new PropertyMetadata(null));

        public Brush OpenBrush
        {
            get => (Brush) GetValue(OpenBrushProperty);
            set => SetValue(OpenBrushProperty, value);
        }

        public static readonly DependencyProperty TransitionBrushProperty =
            DependencyProperty.Register("TransitionBrush", typeof (Brush), typeof (BroadcastOverviewGateMeter),
                                        new PropertyMetadata(null));

        public Brush TransitionBrush
        {
            get => (Brush) GetValue(TransitionBrushProperty);
            set => SetValue(TransitionBrushProperty, value);
        }

        public static readonly DependencyProperty ClosedBrushProperty =
            DependencyProperty.Register("ClosedBrush", typeof (Brush), typeof (BroadcastOverviewGateMeter),
                                        new PropertyMetadata(null));

        public Brush ClosedBrush
        {
            get => (Brush) GetValue(ClosedBrushProperty);
            set => SetValue(ClosedBrushProperty, value);
        }

        /// <summary>
        /// Toggling InCircuit recomputes brush and opacity at once through OnMeterChanged instead
        /// of waiting for the next tick.
        /// </summary>
        public static readonly DependencyProperty InCircuitProperty = DependencyProperty.Register("InCircuit",
            typeof (bool), typeof (BroadcastOverviewGateMeter), new PropertyMetadata(false, OnMeterChanged));

        public bool InCircuit
        {
            get => (bool) GetValue(InCircuitProperty);
            set => SetValue(InCircuitProperty, value);
        }

        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register("ZoomMode",
            typeof (bool), typeof (BroadcastOverviewGateMeter), new PropertyMetadata(false, OnDimensionChanged));

        public bool ZoomMode
        {
            get => (bool) GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        /// <summary>
        /// Level source for this meter: its MeterInfo is taken from the first entry of
        /// SingleMeterBars, and Refresh is called on it before its intensities are read.
        /// </summary>
        private MeteredCSeriesGateTrafficLightLevel MeteredLevel { get; set; }
        #endregion

        public BroadcastOverviewGateMeter()

        {
            InitializeComponent();
            MeteredLevel = new MeteredCSeriesGateTrafficLightLevel();

            // Set directly because property callbacks do not run for default values, so the false
            // ZoomMode default never reaches UpdateDimensions.
            Margin = BroadcastOverviewGateMeterMargin;
            Height = BroadcastOverviewGateMeterHeight;
            Width = BroadcastOverviewGateMeterWidth;

            // Only the first instance creates the timer; later instances reuse the one already
            // stored in the static field.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                                 {
                                     Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                                     IsEnabled = true
                                 };
            }

            Loaded += OnLoad;
            Unloaded += OnUnload;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        private static void OnMeterChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var gateMeter = (BroadcastOverviewGateMeter)s;
            gateMeter.UpdateMeter();
        }

        private static void OnDimensionChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            var gateMeter = (BroadcastOverviewGateMeter)s;
            gateMeter.UpdateDimensions();
        }

        /// <summary>
        /// Updates the meter when the meter bars change
        /// </summary>
        private void UpdateMeterBars()
        {
            // A null or empty list collapses the meter so it takes no layout space; otherwise only
            // element 0 is used and any further bars are ignored.
            if (SingleMeterBars == null ||
                SingleMeterBars.Count == 0)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                MeteredLevel.MeterInfo = SingleMeterBars[0];
                MeteredLevel.Refresh();
                UpdateMeter();
                this.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Updates the dimensions for the zoom mode
        /// </summary>
        private void UpdateDimensions()
        {
            Height = ZoomMode ? BroadcastOverviewGateMeterZoomModeHeight : BroadcastOverviewGateMeterHeight;
            Width = ZoomMode ? BroadcastOverviewGateMeterZoomModeWidth : BroadcastOverviewGateMeterWidth;
            Margin = ZoomMode ? BroadcastOverviewGateMeterZoomModeMargin : BroadcastOverviewGateMeterMargin;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Re-applies brush and opacity after every size change.
            UpdateMeter();
        }

        private void s_refreshTimer_Tick(object sender, System.EventArgs e)
        {
            // Runs on the dispatcher thread at the shared interval; the refresh comes first so
            // that UpdateMeter reads current intensities.
            MeteredLevel.Refresh();
            UpdateMeter();
        }

        private void UpdateMeter()
        {
            // Priority is open, then transition, then closed. For example, open 0, transition 0.6
            // and closed 1 gives TransitionBrush at opacity 0.6. Closed is the fallback even when
            // its own intensity is 0, which leaves the meter invisible.
            if (InCircuit)
            {
                var closedLedIntensity = MeteredLevel.ClosedLedIntensity;
                var transitionLedIntensity = MeteredLevel.TransitionLedIntensity;
                var openLedIntensity = MeteredLevel.OpenLedIntensity;

                if (openLedIntensity > 0)
                {
                    MeterBackgroundBrush = OpenBrush;
                    Opacity = openLedIntensity;
                }
                else if (transitionLedIntensity > 0)
                {
                    MeterBackgroundBrush = TransitionBrush;
                    Opacity = transitionLedIntensity;
                }
                else
                {
                    MeterBackgroundBrush = ClosedBrush;
                    Opacity = closedLedIntensity;
                }
            }
            else
            {
                // Out of circuit the meter is fully transparent but still occupies layout, and the
                // brush keeps its last value.
                Opacity = 0.0;
            }
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            // A meter loaded while hidden does not subscribe; OnIsVisibleChanged subscribes it
            // later, when it becomes visible.
            if (IsVisible)
            {
                MeteredLevel.Refresh();
                UpdateMeter();

                if (s_refreshTimer != null)
                {
                    // Removing before adding keeps exactly one handler per instance, because both
                    // Loaded and IsVisibleChanged can subscribe the same meter.
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                // Detaching drops the shared timer's reference to this instance, so an unloaded
                // meter receives no further ticks.
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                MeteredLevel.Refresh();
                UpdateMeter();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                // A hidden meter stops receiving ticks but keeps its last brush and opacity.
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
