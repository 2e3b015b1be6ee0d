/*
 * Draws a vertical SPL level bar with a peak marker for one entry of the SingleMeterBars list,
 * chosen by BarNo. A DispatcherTimer held in a static field and shared by every instance drives
 * the updates. Each control attaches its tick handler when it is loaded or made visible, and
 * detaches it when unloaded or hidden. On each tick the control reads raw and peak linear values
 * for every MeterEntry of the selected bar, converts them to dB and keeps the largest of each.
 * MeterBarUpdate then maps these through MeterTableScale into a top mask length and a bottom
 * margin for the peak marker. FsMode switches the scale type and the dB floor used for missing or
 * non-positive readings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Logic for SplMeterBar.xaml
    /// </summary>
    public partial class SplMeterBar : MeterBarControl
    {
        /// <summary>
        /// Starts at 0, not at BarNo's default of -1, and the BarNo callback only runs on a change,
        /// so until BarNo is set the first list entry is selected.
        /// </summary>
        private int                                     _meterNum;
        /// <summary>
        /// Private copy of SingleMeterBars, rebuilt each time that property is assigned; MeterInfo
        /// indexes this copy.
        /// </summary>
        private List<SingleMeterBarInfo>                _singleMeterBars = new List<SingleMeterBarInfo>();
        /// <summary>
        /// Floor in SPL mode: 0 dB, which is linear 1.0.
        /// </summary>
        private const  double                           INIT_DISPLAY_SPL_DB_VAL = 0.0;
        /// <summary>
        /// Floor when FsMode is true.
        /// </summary>
        private const  double                           INIT_DISPLAY_FS_DB_VAL  = -120.0;
        private        MeterDisplayType                 _meterType = MeterDisplayType.Spl;
        /// <summary>
        /// Created by the first instance constructed and reused by all later ones.
        /// </summary>
        private static System.Windows.Threading.DispatcherTimer _refreshTimer = null;
        /// <summary>
        /// Set from FsMode and used to pick the scale type and the floor.
        /// </summary>
        private        bool                             _meterVisible;
        private        bool                             _peakHoldVisible = true;
        /// <summary>
        /// Thickness is a struct, so after Bottom changes the copy must be assigned to
        /// PeakMeter.Margin again before the marker moves.
        /// </summary>
        private        Thickness                        _meterMargin = new Thickness(2,0,2,0);
        /// <summary>
        /// Floor in dB for the current mode; NaN or non-positive readings fall back to it, and each
        /// tick's maxima start from it.
        /// </summary>
        private        double                           _lastValidLevel = INIT_DISPLAY_SPL_DB_VAL;
        /// <summary>
        /// Peak level in dB shown by the marker; recomputed on every tick and never left below
        /// _currentLevel.
        /// </summary>
        private        double                           _lastValidLevelGreater;
        private        double                           _highestLevel;
        private        double                           _currentLevel;
        /// <summary>
        /// Rendered height of Bg in pixels; it is 0 until the first render size change, so earlier
        /// updates compute zero heights.
        /// </summary>
        private        double                           _maxMeterHeight;
        private        double                           _meterHeight;
        /// <summary>
        /// Last value written to OpacityRectangle.Value, kept so that unchanged values are not
        /// written again.
        /// </summary>
        private        double                           _prevMaskLength;

        #region CreateModelInfo
        public static readonly DependencyProperty BarNoProperty = DependencyProperty.Register(
                "BarNo",
                typeof(int),
                typeof(SplMeterBar),
                new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        private static void OnBarNoPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar sender = (SplMeterBar)source;
            // Only copies the number and does not recheck visibility; the range check in
            // OnSingleMeterBarsPropertyChanged uses whatever number is current when the list is
            // assigned.
            sender._meterNum = sender.BarNo;
        }

        public int BarNo
        {
            get { return (int)GetValue(BarNoProperty); }
            set { SetValue(BarNoProperty, value); }
        }

        public static readonly DependencyProperty SingleMeterBarsProperty = DependencyProperty.Register(
                "SingleMeterBars",
                typeof(List<SingleMeterBarInfo>),
                typeof(SplMeterBar),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        private static void OnSingleMeterBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar sender = (SplMeterBar)source;
            sender._singleMeterBars.Clear();

            if (sender.SingleMeterBars == null)
            {
                sender.Visibility = Visibility.Hidden;
                return;
            }

            // Items are copied, so later edits to the bound list are not seen until a different
            // list is assigned.
            sender._singleMeterBars.AddRange(sender.SingleMeterBars.ToArray());

            // For example, BarNo 3 with three entries (indexes 0 to 2) hides the control.
            if (sender._meterNum < 0 || sender._meterNum >= sender._singleMeterBars.Count)
            {
                sender.Visibility = Visibility.Hidden;
                return;
            }

            // The bar restarts at the mode's floor until the next tick supplies a level.
            sender._currentLevel = sender._lastValidLevel;
            sender.MeterBarUpdate();
            sender.Visibility = Visibility.Visible;
        }

        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        public static readonly DependencyProperty PeakHoldVisibilityProperty = DependencyProperty.Register(
                "PeakHoldVisibility",
                typeof(Visibility),
                typeof(SplMeterBar),
                new UIPropertyMetadata(Visibility.Visible, OnPeakHoldVisibilityChanged ));

        private static void OnPeakHoldVisibilityChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar sender = (SplMeterBar)source;
            
            // When this is false, MeterBarUpdate stops moving PeakMeter, which keeps its last
            // margin.
            sender._peakHoldVisible = sender.PeakHoldVisibility == Visibility.Visible ? true : false;
        }

        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        public static readonly DependencyProperty FsModeProperty = DependencyProperty.Register(
                "FsMode",
                typeof(bool),
                typeof(SplMeterBar),
                new UIPropertyMetadata(false, OnFsModeChanged));

        private static void OnFsModeChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeterBar sender = (SplMeterBar)source;
            sender._meterVisible = sender.FsMode;
            // FS mode uses the SplFs scale with a -120 dB floor, and otherwise Spl with 0 dB;
            // _currentLevel is left as it is, so the redraw shows the old level on the new scale.
            sender._meterType = sender._meterVisible ? MeterDisplayType.SplFs : MeterDisplayType.Spl;
            sender._lastValidLevel = sender._meterVisible ? INIT_DISPLAY_FS_DB_VAL : INIT_DISPLAY_SPL_DB_VAL;
            sender.MeterBarUpdate();
        }

        public bool FsMode
        {
            get { return (bool)GetValue(FsModeProperty); }
            set { SetValue(FsModeProperty, value); }
        }
        #endregion CreateModelInfo
        #region Event Handling
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Bar heights are fractions of Bg's rendered height, so every resize must recompute
            // them.
            _maxMeterHeight = Bg.ActualHeight;

            MeterBarUpdate();
        }

        private void s_refreshTimer_Tick(object sender, EventArgs e)
        {
            // Both maxima start from the floor on each tick, so in SPL mode a raw 0.5 (-6.02 dB)
            // shows as 0 dB.
            _highestLevel = _lastValidLevel;
            _lastValidLevelGreater = _lastValidLevel;
            // A null MeterInfo or a hidden control leaves both levels at the floor, which drops
            // the bar to its minimum.
            if (MeterInfo != null && IsVisible)
            {
                double[] levels;
                foreach (MeterEntry entry in MeterInfo.MeterEntries)
                {
                    // Index 0 is taken as the raw linear value and index 1 as the peak, so the
                    // array must hold at least two items.
                    levels = MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(entry);
                    double temp1;
                    double temp2;
                    if (double.IsNaN(levels[0]) || levels[0] <= 0)
                    {
                        temp1 = _lastValidLevel;
                    }
                    else
                    {
                        // Linear to dB: 0.001 gives 20 × -3 = -60 dB, which beats the -120 floor
                        // in FS mode.
                        temp1 = 20.0 * Math.Log10(levels[0]);
                    }

                    if (double.IsNaN(levels[1]) || levels[1] <= 0)
                    {
                        temp2 = _lastValidLevel;
                    }
                    else
                    {
                        temp2 = 20.0 * Math.Log10(levels[1]);
                    }

                    _highestLevel = Math.Max(_highestLevel, temp1);
                    _lastValidLevelGreater = Math.Max(_lastValidLevelGreater, temp2);
                }
            }

            _currentLevel = _highestLevel;
            // Keeps the marker at or above the bar even when the reported peak is lower.
            _lastValidLevelGreater = Math.Max(_lastValidLevelGreater, _currentLevel);
            MeterBarUpdate();
        }
        #endregion Event Handling
        public SplMeterBar()
        {
            InitializeComponent();

            // Because only the first instance creates the timer, MeterSettings.MeterUpdateMs is
            // read just once.
            if (_refreshTimer == null)
            {
                _refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                _refreshTimer.Interval = TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs);
                _refreshTimer.IsEnabled = true;
            }
        }
        
        #region Helper Logic
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                // Returns null when _meterNum falls outside _singleMeterBars; the tick then reads
                // nothing.
                if (_meterNum >= 0 && _meterNum < _singleMeterBars.Count)
                {
                    return _singleMeterBars[_meterNum];
                }
                else
                {
                    return null;
                }
            }
        }

        private void MeterBarUpdate()
        {
            // GetMeterFill gives the filled fraction; for example, 0.5 on a 200 px Bg gives 100
            // px, and the clamps below keep the height between 0 and 199.
            _meterHeight = MeterTableScale.GetMeterFill(_currentLevel, _meterType) * _maxMeterHeight;
            if (_meterHeight > _maxMeterHeight - 1)
            {
                _meterHeight = _maxMeterHeight - 1;
            }

            if (_meterHeight < 0)
            {
                _meterHeight = 0;
            }

            // The mask covers the unfilled top, here 200 - 100 = 100 px; Ceiling rounds a
            // fractional mask up, so a partial pixel shows as unfilled.
            double newMaskLength = Math.Ceiling(_maxMeterHeight - _meterHeight);
            // Writing only on a change avoids a property set on every tick while the level is
            // steady.
            if (newMaskLength != _prevMaskLength)
            {
                _prevMaskLength = newMaskLength;
                OpacityRectangle.Value = _prevMaskLength;
            }

            if (_peakHoldVisible)
            {
                // The marker uses the peak level on the same scale, one pixel lower, floored at 0
                // but not capped at the top.
                double peakMeterHeight = MeterTableScale.GetMeterFill(_lastValidLevelGreater, _meterType) * _maxMeterHeight - 1;
                if (peakMeterHeight < 0)
                {
                    peakMeterHeight = 0;
                }

                if (_meterMargin.Bottom != peakMeterHeight)
                {
                    _meterMargin.Bottom = peakMeterHeight;
                    PeakMeter.Margin = _meterMargin;
                }
            }
        }
        #endregion Helper Logic

        /// <summary>
        /// Load and visibility both subscribe; each removes any handler already added first, so
        /// it runs once per tick.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Resetting to the floor keeps a reloaded control from showing a stale level before
            // its first tick.
            if (IsVisible)
            {
                _currentLevel = _lastValidLevel;
                MeterBarUpdate();
                if (_refreshTimer != null)
                {
                    // Delegates to the same method on the same instance compare equal, so this
                    // removes an earlier subscription; removing one that is absent does nothing.
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    _refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (_refreshTimer != null)
            {
                // The static timer's Tick list holds a delegate to this control, so detaching
                // stops updates and drops the timer's reference to it.
                _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // Runs one tick at once, so the bar shows current levels without waiting a whole
                // interval.
                s_refreshTimer_Tick(sender, null);
                if (_refreshTimer != null)
                {
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                    _refreshTimer.Tick += new EventHandler(s_refreshTimer_Tick);
                }
            }
            else
            {
                if (_refreshTimer != null)
                {
                    // Hidden controls stop receiving ticks.
                    _refreshTimer.Tick -= new EventHandler(s_refreshTimer_Tick);
                }
            }
        }
    }
}
