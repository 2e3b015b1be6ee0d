/*
 * Shows a compressor level as the background colour of a small fixed-size tile. A
 * MeteredCompressorLevel, given the first entry of SingleMeterBars, supplies a decibel level.
 * UpdateBgndColour clamps that level to -18..0 and blends between the off, stable, warning and
 * caution colours, or between the off and de-esser colours in DeEsserMode. It then publishes the
 * result as a new MeterBackgroundBrush. All instances share one static DispatcherTimer, and each
 * instance keeps its tick handler attached only while loaded and visible. Setting
 * m_lastCompressorLevel to NaN lets property changes force a recolour past the 0.1 dB change
 * filter.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public partial class BroadcastOverviewCompressorMeter : UserControl
    {
        protected const MeterDisplayType DisplayType = MeterDisplayType.CompressorSmall;
        private const double DefaultDisplayDbVal = 0.0;
        private const double CompressorMeterHeight = 9.0;
        private const double CompressorMeterZoomModeHeight = 18.0;
        private const double CompressorMeterWidth = 11.0;
        private const double CompressorMeterZoomModeWidth = 22.0;
        /// <summary>
        /// Created by the first instance and shared by all later ones; it is enabled on creation
        /// and never stopped, and its ticks run on the dispatcher of the thread that created it.
        /// </summary>
        private static DispatcherTimer s_refreshTimer;
        /// <summary>
        /// Level last turned into a colour. Assigning NaN forces the next UpdateBgndColour to
        /// recolour, because a difference with NaN is NaN and NaN &lt; ComparisonTolerance is
        /// false.
        /// </summary>
        private double m_lastCompressorLevel;
        private MeteredCompressorLevel r_meteredLevel;
        /// <summary>
        /// These two cached colours are set only when OffColourBrush or DeEsserModeBrush changes to
        /// a SolidColorBrush. The registered brush defaults never run those callbacks, so both
        /// colours stay at default Color values until a brush is assigned.
        /// </summary>
        private Color r_offColour;
        private Color r_deEsserColour;
        private const double ComparisonTolerance = 0.1;

        public BroadcastOverviewCompressorMeter()
        {
            InitializeComponent();

            // Starts at the normal 9 x 11 size; OnZoomModePropertyChanged switches between this
            // size and the doubled 18 x 22 zoom size.
            Height = CompressorMeterHeight;
            Width = CompressorMeterWidth;

            MeteredLevel = new MeteredCompressorLevel(DefaultDisplayDbVal, DisplayType);

            // Only the first instance creates the timer; later instances reuse it and attach their
            // handlers in OnLoad or OnIsVisibleChanged.
            if (s_refreshTimer == null)
            {
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true,
                };
            }

            Loaded += OnLoad;

            Unloaded += OnUnload;

            IsVisibleChanged += OnIsVisibleChanged;
        }

        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register("SingleMeterBars",
            typeof(List<MeterFormatConverter.SingleMeterBarInfo>), typeof(BroadcastOverviewCompressorMeter),
            new PropertyMetadata(SingleMeterBarsChanged));

        private static void SingleMeterBarsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastOverviewCompressorMeter)d).SetMeterInfo();
        }

        private MeteredCompressorLevel MeteredLevel
        {
            get { return r_meteredLevel; }
            set { r_meteredLevel = value; }
        }

        /// <summary>
        /// A null or empty list collapses the control, which detaches the timer handler through
        /// OnIsVisibleChanged if the control was visible. Otherwise only the first entry is used,
        /// and the level is refreshed and recoloured before the control is shown.
        /// </summary>
        private void SetMeterInfo()
        {
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            MeteredLevel.MeterInfo = SingleMeterBars[0];
            MeteredLevel.Refresh();

            UpdateBgndColour();

            Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<MeterFormatConverter.SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        public static readonly DependencyProperty MeterBackgroundBrushProperty = DependencyProperty.Register("MeterBackgroundBrush",
            typeof(SolidColorBrush), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(null));

        public SolidColorBrush MeterBackgroundBrush
        {
            get { return (SolidColorBrush)GetValue(MeterBackgroundBrushProperty); }
            set { SetValue(MeterBackgroundBrushProperty, value); }
        }

        public static readonly DependencyProperty OffColourBrushProperty = DependencyProperty.Register("OffColourBrush",
            typeof(Brush), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(Brushes.Black, OffColourBrushChanged));

        private static void OffColourBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastOverviewCompressorMeter)d).OffColourBrushPropertyChanged();
        }

        public Brush OffColourBrush
        {
            get { return (Brush)GetValue(OffColourBrushProperty); }
            set { SetValue(OffColourBrushProperty, value); }
        }

        /// <summary>
        /// A brush that isn't a SolidColorBrush is ignored and the previous OffColour is kept. The
        /// NaN reset makes the new colour appear even when the level hasn't moved.
        /// </summary>
        private void OffColourBrushPropertyChanged()
        {
            SolidColorBrush brush = OffColourBrush as SolidColorBrush;
            if (brush == null)
                return;

            OffColour = brush.Color;
            m_lastCompressorLevel = double.NaN;
            UpdateBgndColour();
        }

        private Color OffColour
        {
            get { return r_offColour; }
            set { r_offColour = value; }
        }

        /// <summary>
        /// StableColour, WarningColour and CautionColour have no change callbacks; a new value
        /// appears only when the level next moves by at least 0.1 dB, or when another change resets
        /// m_lastCompressorLevel.
        /// </summary>
        public static readonly DependencyProperty StableColourProperty = DependencyProperty.Register("StableColour",
            typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

        public Color StableColour
        {
            get { return (Color)GetValue(StableColourProperty); }
            set { SetValue(StableColourProperty, value); }
        }

        public static readonly DependencyProperty WarningColourProperty = DependencyProperty.Register("WarningColour",
            typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

        public Color WarningColour
        {
            get { return (Color)GetValue(WarningColourProperty); }
            set { SetValue(WarningColourProperty, value); }
        }

        public static readonly DependencyProperty CautionColourProperty = DependencyProperty.Register("CautionColour",
            typeof(Color), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(new Color()));

        public Color CautionColour
        {
            get { return (Color)GetValue(CautionColourProperty); }
            set { SetValue(CautionColourProperty, value); }
        }

        public static readonly DependencyProperty DeEsserModeProperty = DependencyProperty.Register("DeEsserMode",
            typeof(bool), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(false, OnDeEsserModeChanged));

        private static void OnDeEsserModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastOverviewCompressorMeter)d).OnDeEsserModePropertyChanged();
        }

        public bool DeEsserMode
        {
            get { return (bool)GetValue(DeEsserModeProperty); }
            set { SetValue(DeEsserModeProperty, value); }
        }

        /// <summary>
        /// Switching mode changes the colour scheme at an unchanged level, so NaN is used to get
        /// past the change filter.
        /// </summary>
        private void OnDeEsserModePropertyChanged()
        {
            m_lastCompressorLevel = double.NaN;
            UpdateBgndColour();
        }

        public static readonly DependencyProperty DeEsserModeBrushProperty = DependencyProperty.Register("DeEsserModeBrush",
            typeof(Brush), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(Brushes.Transparent, OnDeEsserModeBrushChanged));

        private static void OnDeEsserModeBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastOverviewCompressorMeter)d).OnDeEsserModeBrushPropertyChanged();
        }

        public Brush DeEsserModeBrush
        {
            get { return (Brush)GetValue(DeEsserModeBrushProperty); }
            set { SetValue(DeEsserModeBrushProperty, value); }
        }

        /// <summary>
        /// The cached colour is always updated, but a recolour is forced only in DeEsserMode, the
        /// only branch that reads DeEsserColour.
        /// </summary>
        private void OnDeEsserModeBrushPropertyChanged()
        {
            SolidColorBrush brush = DeEsserModeBrush as SolidColorBrush;
            if (brush == null)
                return;

            DeEsserColour = brush.Color;

            if (DeEsserMode)
            {
                m_lastCompressorLevel = double.NaN;
                UpdateBgndColour();
            }
        }

        private Color DeEsserColour
        {
            get { return r_deEsserColour; }
            set { r_deEsserColour = value; }
        }

        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register("ZoomMode",
            typeof(bool), typeof(BroadcastOverviewCompressorMeter), new PropertyMetadata(false, OnZoomModeChanged));

        private static void OnZoomModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BroadcastOverviewCompressorMeter)d).OnZoomModePropertyChanged();
        }

        public bool ZoomMode
        {
            get { return (bool)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        /// <summary>
        /// Only resizes the tile; once layout applies the new size, OnRenderSizeChanged does the
        /// recolour.
        /// </summary>
        private void OnZoomModePropertyChanged()
        {
            Height = ZoomMode ? CompressorMeterZoomModeHeight : CompressorMeterHeight;
            Width = ZoomMode ? CompressorMeterZoomModeWidth : CompressorMeterWidth;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Forces a recolour after a resize even when the level is unchanged.
            m_lastCompressorLevel = double.NaN;
            UpdateBgndColour();
        }

        /// <summary>
        /// Runs on every shared timer tick for each attached instance: it reads a fresh level, then
        /// recolours if the level moved.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            MeteredLevel.Refresh();
            UpdateBgndColour();
        }

        private void UpdateBgndColour()
        {
            double currLevel = MeteredLevel.DecibelLevel;

            // Skip if the level has not changed noticeably
            if (Math.Abs(currLevel - m_lastCompressorLevel) < ComparisonTolerance)
                return;

            m_lastCompressorLevel = currLevel;

            Color colour = new Color();

            // Blends from OffColour at 0 dB to DeEsserColour at -18 dB. The divisor is
            // CompressorMeterZoomModeHeight, whose value 18.0 equals the width of the clamped
            // range, so progress stays between 0 and 1; for example, -9 gives 1 - 9/18 = 0.5,
            // halfway between the two colours.
            if (DeEsserMode)
            {
                double lvl = Math.Max(-18, Math.Min(currLevel, 0));
                double progress = 1 - (lvl - (-18.0)) / CompressorMeterZoomModeHeight;

                // Each channel is interpolated as a double and then truncated by the byte cast, so
                // 100 + (201 - 100) * 0.5 = 150.5 becomes 150.
                colour.R = (byte)(OffColour.R + (DeEsserColour.R - OffColour.R) * progress);
                colour.G = (byte)(OffColour.G + (DeEsserColour.G - OffColour.G) * progress);
                colour.B = (byte)(OffColour.B + (DeEsserColour.B - OffColour.B) * progress);
            }
            else
            {
                double lvl = Math.Max(-18, Math.Min(currLevel, 0)); // Clamps level to between -18 and 0

                // At -18 the colour is CautionColour unchanged, including its alpha, which is
                // overwritten below.
                if (lvl <= -18) // 18dB compression area
                {
                    colour = CautionColour;
                }
                else if (lvl < -12) //Between 18dB and 12dB compression area
                {
                    // Progress runs from 0 at -18 to 1 at -12, so -15 gives 0.5, halfway from
                    // CautionColour to WarningColour.
                    double progress = ((double)lvl - (-18.0)) / 6.0;

                    colour.R = (byte)(CautionColour.R + (WarningColour.R - CautionColour.R) * progress);
                    colour.G = (byte)(CautionColour.G + (WarningColour.G - CautionColour.G) * progress);
                    colour.B = (byte)(CautionColour.B + (WarningColour.B - CautionColour.B) * progress);
                }
                else if (lvl < -6) //Between 12db and 6dB compression area
                {
                    // Progress runs from 0 at -12 to 1 at -6; -9 gives 0.5, halfway from
                    // WarningColour to StableColour, and exactly -12 lands here as pure
                    // WarningColour.
                    double progress = ((double)lvl - (-12.0)) / 6.0;

                    colour.R = (byte)(WarningColour.R + (StableColour.R - WarningColour.R) * progress);
                    colour.G = (byte)(WarningColour.G + (StableColour.G - WarningColour.G) * progress);
                    colour.B = (byte)(WarningColour.B + (StableColour.B - WarningColour.B) * progress);
                }
                else //Between 6dB compression area and no compression
                {
                    // Reversed so that progress is 1 at -6 (StableColour) and 0 at 0 dB
                    // (OffColour); -3 gives 0.5.
                    double progress = 1 - ((double)lvl - (-6.0)) / 6.0;

                    colour.R = (byte)(OffColour.R + (StableColour.R - OffColour.R) * progress);
                    colour.G = (byte)(OffColour.G + (StableColour.G - OffColour.G) * progress);
                    colour.B = (byte)(OffColour.B + (StableColour.B - OffColour.B) * progress);
                }
            }

            // new Color() starts with alpha 0, so alpha is forced to 255 after every branch to
            // keep the tile opaque.
            colour.A = 255;

            // Each recolour assigns a new brush rather than changing the previous one.
            MeterBackgroundBrush = new SolidColorBrush(colour);
        }

        /// <summary>
        /// Does nothing while the control is invisible; OnIsVisibleChanged attaches the handler
        /// once it becomes visible. Removing before adding keeps a single subscription, since both
        /// OnLoad and OnIsVisibleChanged attach for the same instance.
        /// </summary>
        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            if (!IsVisible)
                return;

            MeteredLevel.Refresh();

            UpdateBgndColour();

            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
                s_refreshTimer.Tick += s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// Detaching stops the static timer from holding and ticking an unloaded instance.
        /// </summary>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        /// <summary>
        /// Becoming visible refreshes and recolours at once instead of waiting for the next tick,
        /// and hiding detaches the handler so hidden meters do no work.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                MeteredLevel.Refresh();

                UpdateBgndColour();

                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                }
            }
        }
    }
}
