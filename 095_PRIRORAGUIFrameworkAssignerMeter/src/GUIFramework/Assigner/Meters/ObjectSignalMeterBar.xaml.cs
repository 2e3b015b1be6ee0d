using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.WpfCustomControls;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;
using PRIRORA.GUIFramework.Assigner.Meters;
using System.Windows.Media.Animation;

namespace GUIFramework.Assigner.Meters
{
    partial class OverloadableSignalMeterBar : MeterBarControl
    {
        #region Dependency Properties

        /// <summary>
        /// Hides the base BarNo with its own registration, so a binding on this control goes to
        /// this property and the base property stays untouched.
        /// </summary>
        public new static readonly DependencyProperty BarNoProperty
            = DependencyProperty.Register("BarNo", typeof(int), typeof(OverloadableSignalMeterBar),
                new UIPropertyMetadata(-1, OnBarNoPropertyChanged));
        /// <summary>
        /// Only copies the bar index into m_MeterBarNo. A new index alone does not refresh the
        /// display or the visibility; that waits until SingleMeterBars is set again or the timer
        /// ticks.
        /// </summary>
        static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var c = (OverloadableSignalMeterBar)source;
            c.m_MeterBarNo = c.BarNo;
        }
        public new int BarNo
        {
            get { return (int)GetValue(BarNoProperty); }
            set { SetValue(BarNoProperty, value); }
        }

        public static readonly DependencyProperty SingleMeterBarsProperty
            = DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>), typeof(OverloadableSignalMeterBar),
                new PropertyMetadata(new PropertyChangedCallback(OnSingleMeterBarsPropertyChanged)));
        /// <summary>
        /// Rebuilds m_MeterInfos from the new list. It works on a copy, so later changes to the
        /// bound list are not seen here.
        /// </summary>
        static void OnSingleMeterBarsPropertyChanged(DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            var c = (OverloadableSignalMeterBar)source;
            c.m_MeterInfos.Clear();
            if (c.SingleMeterBars == null)
            {
                // This should hide and "dis-list" the meter bar. And there is only once place
                // this ever happens: when a Meter Driver handle is changed to an empty handle.
                // When new handle is non-empty, then the list is created and the goes back to
                // "else" part of code below.
                c.Visibility = Visibility.Collapsed;
                // m_MeterInfos is already empty at this point, so MeterInfo returns null and the
                // timer tick skips reading meters for this bar.
                return;
            }
            // Expose data to other clients in more useful format.
            c.m_MeterInfos.AddRange(c.SingleMeterBars.ToArray());

            // If the bar no is BAD, we force the bar to be invisible.
            if (c.m_MeterBarNo < 0 || c.m_MeterBarNo >= c.m_MeterInfos.Count)
            {
                // An index outside the list collapses the bar. BarNo defaults to -1, so the bar
                // stays hidden until a valid index is set.
                c.Visibility = Visibility.Collapsed;
                return;
            }

            // Re-initialize animation.
            c.m_lockOverload6dBTicks = 0;
            // Starting from the floor value makes the bar animate up from empty. It does not jump
            // to the level of the previous meter list.
            c.m_lastDisplayDbVal = s_initDisplayDbVal;

            // Re-initialize display:
            c.UpdateDisplay();

            // Make meter bar visible.
            c.Visibility = Visibility.Visible;
        }
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        public static readonly DependencyProperty Overload0dBProperty
            = DependencyProperty.Register("Overload0dB", typeof(bool), typeof(OverloadableSignalMeterBar),
                new UIPropertyMetadata(default(bool)));
        public bool Overload0dB
        {
            get { return (bool)GetValue(Overload0dBProperty); }
        }

        public static readonly DependencyProperty Overload6dBProperty
            = DependencyProperty.Register("Overload6dB", typeof(bool), typeof(OverloadableSignalMeterBar),
                new UIPropertyMetadata(default(bool)));
        public bool Overload6dB
        {
            get { return (bool)GetValue(Overload6dBProperty); }
        }

        public static readonly DependencyProperty PeakHoldVisibilityProperty
            = DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(OverloadableSignalMeterBar),
                new UIPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnPeakHoldVisibilityChanged)));
        static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            OverloadableSignalMeterBar c = (OverloadableSignalMeterBar)source;
            c.m_showPeakHold = c.PeakHoldVisibility == Visibility.Visible;
        }
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        #endregion Dependency Properties

        #region Constructors
        /// <summary>
        /// Builds the control and creates the shared refresh timer on first use. Every instance
        /// shares one static timer and only adds or removes its own Tick handler.
        /// </summary>
        public OverloadableSignalMeterBar()
        {
            this.InitializeComponent();

            // Because VS designer tries to create instances,
            // if we create a timer for each instance we get an exception (due to
            // the handler count limit being exceeded).  So we only create the
            // timer if it is null.
            if (s_refreshTimer == null)
            {
                // Runs at Send priority, so ticks go ahead of other queued dispatcher work on the
                // UI thread.
                s_refreshTimer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Send);
                s_refreshTimer.Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs);
                s_refreshTimer.IsEnabled = true;
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the MeterInfo object associated with this meter bar.
        /// </summary>
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                if (m_MeterBarNo >= 0 &&
                    m_MeterBarNo < m_MeterInfos.Count)
                    return m_MeterInfos[m_MeterBarNo];
                // else
                return null;
            }
        }
        #endregion Properties

        /// <summary>
        /// Called when the layout size has changed.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // All pixel math later uses these cached heights. Until the first size change they are
            // zero, and the level and peak positions come out as zero.
            m_barHeightUnmasked = unmaskedGrid.ActualHeight;
            m_barHeightMasked = maskedGrid.ActualHeight;
            m_barHeightTotal = m_barHeightUnmasked + m_barHeightMasked;

            UpdateDisplay();
        }

        /// <summary>
        /// Called once per timer tick, and directly when the bar becomes visible. It reads every
        /// meter entry, keeps the loudest level and peak in dB, moves the bar toward that level at
        /// a rate-limited speed, and updates the 6 dB overload hold.
        /// </summary>
        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            double displayVal = s_initDisplayDbVal;
            double peakHoldDisplayVal = s_initDisplayDbVal;

            // Only incur inspection cost or meter if we're visible.
            if (MeterInfo != null && IsVisible)
            {
                m_overload0dB = false;
                foreach (MeterEntry meter in MeterInfo.MeterEntries)
                {
                    // Expose the meter values in dB.
                    double[] result = PRIRORA.MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(meter);
                    double value;
                    // NaN, zero and negative readings show as the floor value, because Log10 would
                    // give NaN or negative infinity for them. The level is clamped to the scale's
                    // linear range before the log; the peak is not clamped.
                    if (Double.IsNaN(result[0]) || result[0] <= 0.0)
                        value = s_initDisplayDbVal;
                    else
                        value = 20.0 * Math.Log10(RangeLimitHelper.RangeLimit(result[0], m_minDb, m_maxDb));
                    double peakHold;
                    if (Double.IsNaN(result[1]) || result[1] <= 0.0)
                        peakHold = s_initDisplayDbVal;
                    else
                        peakHold = 20.0 * Math.Log10(result[1]);
                    // With several entries the bar shows the largest of them. Because the start
                    // value is the floor, nothing is ever shown below -43 dB.
                    displayVal = Math.Max(displayVal, value);
                    peakHoldDisplayVal = Math.Max(peakHoldDisplayVal, peakHold);

                    // Once any entry reports an overload, the rest are not asked, so the clip flag
                    // is an OR over all entries.
                    if (!m_overload0dB)
                        m_overload0dB = PRIRORA.MeterSlotsLib.MeterSlots.GetMeterOverload(meter) ? true : false;
                }
            }

            // Animate the meter bar.
            long ticks = System.Diagnostics.Stopwatch.GetTimestamp();
            // Elapsed seconds since the last tick. On the first tick m_displayStart is zero, so
            // this value is very large and the bar jumps straight to the target.
            double timeDelta = (ticks - m_displayStart) / (double)System.Diagnostics.Stopwatch.Frequency;
            m_displayStart = ticks;
            var increasing = displayVal >= m_lastDisplayDbVal;
            double deltaDb = MeterTableScale.GetScaledDeltaDb(increasing, m_lastDisplayDbVal, DISPLAY_TYPE);
            // Turns the dB-per-second rate into dB for this tick, then caps it so the bar never
            // overshoots the target. For example, a rate of 20 dB/s over 0.05 s gives 1 dB; if the
            // target is only 0.4 dB away, the step is 0.4.
            deltaDb = deltaDb * timeDelta;
            if (increasing)
                deltaDb = Math.Min(deltaDb, displayVal - m_lastDisplayDbVal);
            else
                deltaDb = Math.Max(deltaDb, displayVal - m_lastDisplayDbVal);

            m_lastDisplayDbVal += deltaDb;
            // The peak marker never sits below the animated bar.
            m_peakHoldVal = Math.Max(peakHoldDisplayVal, m_lastDisplayDbVal);

            if (displayVal >= 6.0)
            {
                m_overload6dB = true;
                m_lockOverload6dBTicks = ticks;
            }
            else if (m_overload6dB)
            {
                // A setting of exactly 61 means hold forever. int.MaxValue seconds is treated as
                // having no limit.
                var useInfiniteHoldDuration = Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61.0;
                double holdDuration = useInfiniteHoldDuration
                    ? (int.MaxValue)
                    : Singleton<MeterSettings>.Instance.OverloadHoldDuration;
                // Converts the hold time in seconds into Stopwatch ticks. The 6 dB flag clears
                // only after the level has stayed below 6 dB for that long since it last reached 6
                // dB.
                if (ticks - m_lockOverload6dBTicks > Stopwatch.Frequency * holdDuration)
                    m_overload6dB = false;
            }

            this.UpdateDisplay();
        }

        /// <summary>
        /// Splits the filled height across the two stacked grids through their opacity masks. The
        /// mask values change only when the rounded height changes.
        /// </summary>
        private void UpdateMeterLevel()
        {
            m_meterFill = MeterTableScale.GetMeterFill(m_lastDisplayDbVal, DISPLAY_TYPE);
            m_masked = m_meterFill * m_barHeightTotal;

            // Bound masked distance from 0 to bar height.
            if (m_masked > (m_barHeightTotal - 1))
                m_masked = m_barHeightTotal - 1;
            if (m_masked < 0)
                m_masked = 0;
            // The covered height is rounded up to whole pixels. For example, a total of 100 with
            // 37.2 filled gives Ceiling(62.8) = 63.
            var heightTmp = Math.Ceiling(m_barHeightTotal - m_masked);
            if (heightTmp != m_prevMaskedAbsoluteValue)
            {
                m_prevMaskedAbsoluteValue = heightTmp;

                // The split between masked and unmasked moves.
                if (m_prevMaskedAbsoluteValue > m_barHeightMasked)
                {
                    // Full mask portion and a portion of unmasked.
                    maskedOpacityMask.Value = m_barHeightMasked;
                    // When the cover is taller than the masked section, that section is fully
                    // covered and the extra goes to the unmasked section. For example, with a
                    // masked section of 40 and a cover of 63, the values are 40 and 23.
                    unmaskedOpacityMask.Value = m_prevMaskedAbsoluteValue - m_barHeightMasked;
                }
                else
                {
                    // Partial mask size is set to max at height.
                    maskedOpacityMask.Value = m_prevMaskedAbsoluteValue;
                    unmaskedOpacityMask.Value = 0.0;
                }
            }
        }

        private void UpdatePeakHold()
        {
            if (m_showPeakHold)
            {
                // Display peaks of input values.
                double masked = MeterTableScale.GetMeterFill(m_peakHoldVal, DISPLAY_TYPE) * m_barHeightTotal - 1;
                if (masked < 0)
                    masked = 0;
                // Picks which section's rectangle shows the peak. The other one is made
                // transparent, and the offset is rebased to the bottom of the chosen section.
                if (masked <= m_barHeightUnmasked - 1)
                {
                    if (m_peakHoldRect.Bottom != masked)
                    {
                        peakHoldUnmask.Opacity = 0;
                        peakHoldMask.Opacity = 1;
                        m_peakHoldRect.Bottom = masked;
                        peakHoldMask.Margin = m_peakHoldRect;
                    }
                }
                else
                {
                    if (m_peakHoldRect.Bottom != (masked - m_barHeightUnmasked))
                    {
                        peakHoldUnmask.Opacity = 1;
                        peakHoldMask.Opacity = 0;
                        m_peakHoldRect.Bottom = masked - m_barHeightUnmasked;
                        peakHoldUnmask.Margin = m_peakHoldRect;
                    }
                }
            }
        }

        private void UpdateOverloadIndicators()
        {
            if (m_overload0dB)
            {
                if (clipIcon.Visibility != Visibility.Visible)
                {
                    clipIcon.Visibility = Visibility.Visible;
                    clipIconBorder.Visibility = Visibility.Visible;
                }
            }
            else
                if (clipIcon.Visibility != Visibility.Hidden)
            {
                clipIcon.Visibility = Visibility.Hidden;
                clipIconBorder.Visibility = Visibility.Hidden;
            }

            // Publishes the read-only flag every refresh, so bindings on Overload0dB follow the
            // clip state.
            SetValue(Overload0dBProperty, m_overload0dB);

            if (m_overload6dB)
            {
                if (overload6dBIndicator.Visibility != Visibility.Visible)
                {
                    overload6dBIndicator.Visibility = Visibility.Visible;
                    overload6dBIndicatorBorder.Visibility = Visibility.Visible;
                }
            }
            else
              if (overload6dBIndicator.Visibility != Visibility.Hidden)
            {
                overload6dBIndicator.Visibility = Visibility.Hidden;
                overload6dBIndicatorBorder.Visibility = Visibility.Hidden;
            }

            SetValue(Overload6dBProperty, m_overload6dB);
        }

        private void UpdateDisplay()
        {
            UpdateMeterLevel();
            UpdatePeakHold();
            UpdateOverloadIndicators();
        }

        /// <summary>
        /// Resets the level and peak only when the bar loads while visible. The handler is removed
        /// and then added, so a second load does not subscribe twice.
        /// </summary>
        void OnLoad(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                m_lastDisplayDbVal = s_initDisplayDbVal;
                m_peakHoldVal = s_initDisplayDbVal;

                // Calculate initial size (in pixels) of MASKED and UNMASKED pieces.
                UpdateDisplay();

                // Start receiving timer ticks.
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
        }
        /// <summary>
        /// Detaches from the shared timer, so an unloaded bar no longer gets ticks.
        /// </summary>
        void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= s_refreshTimer_Tick;
        }
        void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                // Force one update, and start timer if not already.
                s_refreshTimer_Tick(sender, null);
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
                    s_refreshTimer.Tick += s_refreshTimer_Tick;
                }
            }
            else
            {
                // Stop update, since no one is visible to see anything.
                if (s_refreshTimer != null)
                    s_refreshTimer.Tick -= s_refreshTimer_Tick;
            }
        }

        #region Fields
        private int m_MeterBarNo;
        private readonly List<SingleMeterBarInfo> m_MeterInfos = new List<SingleMeterBarInfo>();

        /// <summary>
        /// Converts the scale limits from dB to linear amplitude, so raw readings can be clamped
        /// before the log. For example, 0 dB gives 1.0 and -40 dB gives 0.01.
        /// </summary>
        private readonly double m_minDb = Math.Pow(10.0, (0.05 * MeterTableScale.MinScaleVal(DISPLAY_TYPE)));
        private readonly double m_maxDb = Math.Pow(10.0, (0.05 * MeterTableScale.MaxScaleVal(DISPLAY_TYPE)));

        private const MeterDisplayType DISPLAY_TYPE = MeterDisplayType.SignalOverloadable;
        /// <summary>
        /// Floor value in dB. It is used for silent or invalid readings and as the reset value of
        /// the level and the peak.
        /// </summary>
        private const double s_initDisplayDbVal = -43.0;

        /// <summary>
        /// Last display value in dB units (we animate the meter bar over time using
        /// this value).
        /// </summary>
        private double m_lastDisplayDbVal = s_initDisplayDbVal;
        private double m_peakHoldVal = s_initDisplayDbVal;

        /// <summary>
        /// Used for calculating time delta in animation of meter bar.
        /// </summary>
        private long m_displayStart;

        /// <summary>
        /// Used for calculating time delta in hold of 6dB overload.
        /// </summary>
        private long m_lockOverload6dBTicks;

        private static System.Windows.Threading.DispatcherTimer s_refreshTimer;

        /// <summary>
        /// Fraction of the meter bar currently filled.
        /// </summary>
        double m_meterFill;
        /// <summary>
        /// Length in pixels of the filled part of the bar.
        /// </summary>
        double m_masked;
        /// <summary>
        /// The value m_MaskedAbsolute previously has been set to.
        /// </summary>
        double m_prevMaskedAbsoluteValue;
        /// <summary>
        /// Height of unmasked part of bar.
        /// </summary>
        double m_barHeightUnmasked;
        /// <summary>
        /// Height of masked part of bar.
        /// </summary>
        double m_barHeightMasked;
        /// <summary>
        ///  Height of the entire meter bar.
        /// </summary>
        double m_barHeightTotal;
        /// <summary>
        /// Whether to show peak hold rectangle.
        /// </summary>
        bool m_showPeakHold = true;
        /// <summary>
        /// Margin of the peak hold rectangle.
        /// </summary>
        Thickness m_peakHoldRect = new Thickness(2.0, 0.0, 2.0, 0.0);
        /// <summary>
        /// Whether the meter reading is overloaded 0dB.
        /// </summary>
        bool m_overload0dB;
        /// <summary>
        /// Whether the meter reading is overloaded 6dB.
        /// </summary>
        bool m_overload6dB;
        #endregion Fields

    }
}
