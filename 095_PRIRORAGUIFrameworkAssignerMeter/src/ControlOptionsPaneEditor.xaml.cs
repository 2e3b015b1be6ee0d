namespace PRIRORA.GUIFramework.Assigner.Meters
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using DisplayUtils;
    using MeterSlotsLib;
    using NetworkTypes;
    using UtilsLib;
    using UtilsLib.Ranges;
    using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

    /// <summary>
    /// Interaction logic for ControlOptionsPaneEditor.xaml
    /// </summary>
    internal partial class ControlOptionsPaneEditor
    {
        #region Constants and Fields

        /// <summary>Initial display dB value.</summary>
        private const double INIT_DISPLAY_DB_VAL = 0.0;

        /// <summary>Meter type used for this meter.</summary>
        private readonly MeterDisplayType meterType = MeterDisplayType.PLOT_MASK_LENGTH;

        /// <summary>
        /// Meter info used by this meter bar.
        /// </summary>
        private readonly List<SingleMeterBarInfo> meterInfos = new List<SingleMeterBarInfo>();

        /// <summary>Indexes into SingleMeterBars identifying one or more meters.</summary>
        private int barNo;

        /// <summary>Current display dB value.</summary>
        private double currentDisplayDbValue;

        /// <summary>Calculated value for the lower mask rectangle.</summary>
        private double newMeterValueDb;

        /// <summary>Desired height of meter bar in DIU (scaled device independent units).</summary>
        private double desiredHeightDIU;

        /// <summary>Calculated position in fader track for vu.</summary>
        private double newPosition;

        /// <summary>Calculated position in fader track for clear area.</summary>
        private double oldPosition;

        /// <summary>Height of areas.</summary>
        private double unitHeight;

        /// <summary>Is animation on going?</summary>
        private bool isAnimationOnGoing;

        /// <summary>Refresh timer.</summary>
        private static DispatcherTimer refreshTimer;

        #endregion

        #region Construction/Destruction

        /// <summary>Constructor.</summary>
        public ControlOptionsPaneEditor()
        {
            this.InitializeComponent();

            // Instantiate type?
            if (refreshTimer == null)
            {
                // One timer is shared by every instance of this class. The first constructor
                // creates it and starts it, and nothing shown stops it. Send priority puts its
                // ticks ahead of normal dispatcher work. Each instance only adds or removes its
                // own Tick handler.
                refreshTimer = new DispatcherTimer(DispatcherPriority.Send);
                refreshTimer.Interval = System.TimeSpan.FromMilliseconds(
                    MeterSettings.MeterUpdateMs);
                refreshTimer.IsEnabled = true;
            }
        }

        #endregion

        #region Dependency Properties

        #region BarNo

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty BarNoProperty =
            DependencyProperty.Register(
                "BarNo",
                typeof(int),
                typeof(ControlOptionsPaneEditor),
                new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        /// <summary>Gets / sets the one or more meter(s) to show in this bar.</summary>
        /// <remarks>Indexes into SingleMeterBars identifying one or more meters.</remarks>
        public int BarNo
        {
            get
            {
                return (int)this.GetValue(BarNoProperty);
            }

            set
            {
                this.SetValue(BarNoProperty, value);
            }
        }

        /// <summary>OnPropertyChanged method.</summary>
        /// <param name="source">Object target of the assignment.</param>
        /// <param name="e">Change args.</param>
        private static void OnBarNoPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            ControlOptionsPaneEditor obj = (ControlOptionsPaneEditor)source;
            obj.barNo = obj.BarNo;
            OnSingleMeterBarsPropertyChanged(source, e);
        }

        #endregion

        #region SingleMeterBars

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register(
                "SingleMeterBars",
                typeof(List<SingleMeterBarInfo>),
                typeof(ControlOptionsPaneEditor),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        /// <summary>Gets / sets a list of meters to display.</summary>
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return (List<SingleMeterBarInfo>)this.GetValue(SingleMeterBarsProperty);
            }

            set
            {
                this.SetValue(SingleMeterBarsProperty, value);
            }
        }

        /// <summary>OnPropertyChanged method.</summary>
        /// <param name="source">Object target of the assignment.</param>
        /// <param name="e">Change args.</param>
        private static void OnSingleMeterBarsPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            ControlOptionsPaneEditor obj = (ControlOptionsPaneEditor)source;
            obj.meterInfos.Clear();
            if (obj.SingleMeterBars == null)
            {
                obj.Visibility = Visibility.Hidden;
                return;
            }

            // The list is copied so that later edits to the bound list do not change what this bar
            // shows until the property is assigned again. A BarNo change runs this again, so
            // visibility is re-checked for the new index.
            obj.meterInfos.AddRange(obj.SingleMeterBars.ToArray()); // So we are not bound to the property.

            // Selected bar no valid?
            if (obj.barNo >= 0 && obj.barNo < obj.meterInfos.Count)
            {
                // The display restarts from 0 dB, which UpdateBookmark draws as both halves masked
                // to the full half-height, so an empty centre line.
                obj.currentDisplayDbValue = 0.0;
                obj.UpdateBookmark();
                obj.Visibility = Visibility.Visible;
            }
            else
            {
                obj.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region MeterInfo

        /// <summary>Gets our meter info or null if invalid.</summary>
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                return (this.barNo >= 0 && this.barNo < this.meterInfos.Count) ?
                    this.meterInfos[this.barNo] : null;
            }
        }

        #endregion

        #endregion

        #region Overriden Methods

        /// <summary>Called when our render size changes.</summary>
        /// <param name="sizeInfo">Info about old / new size.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The UniformGrid has two equal rows, one above and one below the centre line, so each
            // half gets half of the grid height.
            this.desiredHeightDIU = this.MasterOverlayGrid.ActualHeight / 2.0;
            this.UpdateBookmark();
        }

        #endregion

        #region Private

        /// <summary>
        /// Tick event handler for our refresh timer that expires approximately every
        /// <see cref="MeterSettings.MeterUpdateMs"/>ms.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">describes the event args.</param>
        /// <remarks>We are actually polling the audio engine to get our meter values</remarks>
        private void s_refreshTimer_Tick(object sender, System.EventArgs e)
        {
            // This starts at 0 dB so that, when there is no valid meter info or the bar is hidden,
            // the display falls back to the empty centre line.
            double meterValueDb = INIT_DISPLAY_DB_VAL;

            if (this.MeterInfo != null && this.IsVisible)
            {
                // Iterate meters in slot group.
                foreach (MeterEntry meter in this.MeterInfo.MeterEntries)
                {
                    // Retrieve data.
                    double meterValue = MeterSlots.GetRawMeterValue(meter); // in dBfs
                    double meterValueTmpDb;


                    // Compute meter value.
                    if (double.IsNaN(meterValue) || (meterValue <= 0.0))
                    {
                        // Non-positive or NaN readings have no logarithm, so they count as 0 dB.
                        // That is the neutral centre value here, not silence at the bottom of the
                        // scale.
                        meterValueTmpDb = INIT_DISPLAY_DB_VAL;
                    }
                    else
                    {
                        // This converts a linear amplitude to dB, for example 0.5 gives about
                        // -6.02 dB and 2.0 gives about +6.02 dB. The sign decides whether the bar
                        // grows up or down.
                        meterValueTmpDb = 20.0 * System.Math.Log10(meterValue);
                    }

                    // Increase meter magnitude display?  We don't want a max hold for this meter.
                    if (System.Math.Abs(meterValueDb) < System.Math.Abs(meterValueTmpDb))
                    {
                        // The meter whose reading lies furthest from 0 dB wins, whichever
                        // direction it goes. Nothing carries over between ticks, so there is no
                        // hold.
                        meterValueDb = meterValueTmpDb;
                    }
                }
            }

            // Save value for next update.
            this.currentDisplayDbValue = meterValueDb;
            // The tick writes the value every time, even when it is unchanged; UpdateBookmark then
            // skips the rectangles unless the rounded pixel position has moved.
            this.UpdateBookmark();
        }

        /// <summary>Q and D method to update bar identically to other VU bars.</summary>
        private void UpdateBookmark()
        {
            this.newPosition = MeterTableScale.GetMeterFill(
                this.currentDisplayDbValue,
                this.meterType);

            // The fill fraction is scaled to one half of the bar and clamped to the range 0 to the
            // half-height. Values outside the table range therefore saturate instead of drawing
            // past the centre line or the edge.
            this.unitHeight = this.newPosition * this.desiredHeightDIU;
            if (this.unitHeight > this.desiredHeightDIU)
            {
                this.unitHeight = this.desiredHeightDIU;
            }

            if (this.unitHeight < 0.0)
            {
                this.unitHeight = 0.0;
            }

            // This is the masked height of the active half, rounded up to a whole pixel. For
            // example, with a half-height of 100 and a fill of 0.25 it gives 75. Rounding means
            // small changes within one pixel cause no update.
            double calculatedauto = System.Math.Ceiling(this.desiredHeightDIU - this.unitHeight);

            // Exactly 0 dB masks both halves completely, whatever the previous state was.
            if (this.currentDisplayDbValue == 0.0)
            {
                this.oldPosition = this.desiredHeightDIU;
                this.newMeterValueDb = this.desiredHeightDIU;
                this.isAnimationOnGoing = true;
            }
            else
            {
                bool above0 = this.currentDisplayDbValue > 0.0;

                // For positive values the upper half shows the level and the lower half is fully
                // masked. For negative values it is the other way round. Each branch only fires
                // when its own mask height has changed since the last update.
                if (above0 && calculatedauto != this.oldPosition)
                {
                    this.oldPosition = calculatedauto;
                    this.newMeterValueDb = this.desiredHeightDIU;
                    this.isAnimationOnGoing = true;
                }
                else if (!above0 && calculatedauto != this.newMeterValueDb)
                {
                    this.oldPosition = this.desiredHeightDIU;
                    this.newMeterValueDb = calculatedauto;
                    this.isAnimationOnGoing = true;
                }
            }

            if (this.isAnimationOnGoing)
            {
                // Both mask values are written together, so the two halves are never left showing
                // a mix of an old and a new sign.
                this.upperRectBottom.Value = this.oldPosition;
                this.upperRect.Value = this.newMeterValueDb;
                this.isAnimationOnGoing = false;
            }
        }

        #region Frozen Private Method

        /// <summary>
        /// Event handler for loaded event of this control.  Set timer values.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event params.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.LayoutRules",
            "SA1511:StaticElementDocumentationHeadersMustNotBeFollowedByBlankLine",
            Justification = "Automatically suppressed during product v5.0 remediation.")]
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Want to register with timer, but only if visible!
            if (this.IsVisible)
            {
                this.currentDisplayDbValue = INIT_DISPLAY_DB_VAL;
                this.UpdateBookmark();
                if (refreshTimer != null)
                {
                    // Tick handlers are only attached while the bar is visible. A bar that loads
                    // hidden subscribes later, through OnVisibilityChanged. Any handler already
                    // added is removed first, so the tick runs only once.
                    refreshTimer.Tick -= new System.EventHandler(this.s_refreshTimer_Tick);
                    refreshTimer.Tick += new System.EventHandler(this.s_refreshTimer_Tick);
                }
            }
        }

        /// <summary>
        /// Event handler for unloaded event of this control.  Perform cleanup.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event params.</param>
        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (refreshTimer != null)
            {
                // Removing a new delegate that wraps the same instance method still removes the
                // handler added earlier, because delegates with the same target and method compare
                // equal.
                refreshTimer.Tick -= new System.EventHandler(this.s_refreshTimer_Tick);
            }
        }

        /// <summary>
        /// Event handler for visibility changed event of this control.  Set timer values.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event params.</param>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Want to start timer when we become visible.
            if (this.IsVisible)
            {
                // Becoming visible resets the display to the centre line before the first tick, so
                // a stale level is not shown.
                this.currentDisplayDbValue = INIT_DISPLAY_DB_VAL;
                this.UpdateBookmark();
                if (refreshTimer != null)
                {
                    refreshTimer.Tick -= new System.EventHandler(this.s_refreshTimer_Tick);
                    refreshTimer.Tick += new System.EventHandler(this.s_refreshTimer_Tick);
                }
            }
            else
            {
                // Want to stop timer when we are no longer visible so that we are not using
                // resources.
                if (refreshTimer != null)
                {
                    // The shared timer keeps running after this; only this instance stops
                    // receiving ticks.
                    refreshTimer.Tick -= new System.EventHandler(this.s_refreshTimer_Tick);
                }
            }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Interaction logic for SymbolStreamPaneEditor.xaml
    /// </summary>
    internal partial class SymbolStreamPaneEditor
    {
        #region Constants and Fields

        /// <summary>Meter type used for this meter.</summary>
        private const MeterDisplayType DisplayType = MeterDisplayType.PEAK_REDUCTION;

        /// <summary>Lowest level (in dB) this meter may display.</summary>
        private readonly double lowestDb = System.Math.Pow(
            10.0,
            0.05 * MeterTableScale.MinScaleVal(MeterDisplayType.PEAK_REDUCTION));

        /// <summary>Highest level (in dB) this meter may displya.</summary>
        private readonly double highestDb = System.Math.Pow(
            10.0,
            0.05 * MeterTableScale.MaxScaleVal(MeterDisplayType.PEAK_REDUCTION));

        /// <summary>Initial display dB value.</summary>
        private const double INIT_DISPLAY_DB_VAL = -43.0;

        /// <summary>Current display dB value.</summary>
        private double displayDbVal = INIT_DISPLAY_DB_VAL;

        /// <summary>Maximum from all meters.</summary>
        private double maxMeterValDb = INIT_DISPLAY_DB_VAL;

        /// <summary>Is peak hold enabled?  If false, then the peak hold indicator is hidden.</summary>
        private bool peakHoldEnabled = true;

        private readonly List<SingleMeterBarInfo> meterInfos = new List<SingleMeterBarInfo>();

        private int barNo;

        /// <summary>Margin of overload (top) rect.</summary>
        private Thickness overloadMargin = new Thickness(2, 0, 2, 0);

        /// <summary>Desired height of meter bar in DIU (scaled device independent units).</summary>
        private double desiredHeightPx;

        /// <summary>Calculated position in fader track for vu.</summary>
        private double newFillPx;

        /// <summary>Calculated position in fader track for clear area.</summary>
        private double vuPositionPx;

        /// <summary>Last pixel position applied to the fill rectangles.</summary>
        private double oldFillPx;

        /// <summary>Height of tick area.</summary>
        private double tickHeightPx;

        /// <summary>Height of vu area.</summary>
        private double vuHeightPx;

        /// <summary>True if any meter of group is overloaded.</summary>
        private bool overload0dB;

        /// <summary>True if any meter of group is in hold overload state.</summary>
        private bool overload6dB;

        /// <summary>Stopwatch timestamp of last UI sample.</summary>
        private long? lastSample;

        /// <summary>Stopwatch timestamp of last overloading.</summary>
        private long overloadTimestamp;

        /// <summary>Refresh timer.</summary>
        private static DispatcherTimer s_refreshTimer;

        #endregion

        #region Construction/Destruction

        /// <summary>Constructor.</summary>
        public SymbolStreamPaneEditor()
        {
            this.InitializeComponent();

            // Instantiate type?
            if (s_refreshTimer == null)
            {
                // This is a separate shared timer from the one in ControlOptionsPaneEditor. It is
                // created once by the first instance and left running. Each instance only attaches
                // or detaches its own handler.
                s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
                {
                    Interval = System.TimeSpan.FromMilliseconds(MeterSettings.MeterUpdateMs),
                    IsEnabled = true
                };
            }
        }

        #endregion

        #region Dependency Properties

        #region BarNo

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty BarNoProperty =
            DependencyProperty.Register(
                nameof(BarNo),
                typeof(int),
                typeof(SymbolStreamPaneEditor),
                new UIPropertyMetadata(-1, OnBarNoPropertyChanged));

        /// <summary>Gets / sets the one or more meter(s) to show in this bar.</summary>
        /// <remarks>Indexes into SingleMeterBars identifying one or more meters.</remarks>
        public int BarNo
        {
            get
            {
                return (int)this.GetValue(BarNoProperty);
            }

            set
            {
                this.SetValue(BarNoProperty, value);
            }
        }

        /// <summary>OnPropertyChanged method.</summary>
        /// <param name="source">Object target of the assignment.</param>
        /// <param name="e">Change args.</param>
        private static void OnBarNoPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (SymbolStreamPaneEditor)source;
            obj.barNo = obj.BarNo;
        }
        #endregion

        #region SingleMeterBars

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register(
                nameof(SingleMeterBars),
                typeof(List<SingleMeterBarInfo>),
                typeof(SymbolStreamPaneEditor),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        /// <summary>Gets / sets a list of meters to display.</summary>
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get
            {
                return (List<SingleMeterBarInfo>)this.GetValue(SingleMeterBarsProperty);
            }

            set
            {
                this.SetValue(SingleMeterBarsProperty, value);
            }
        }

        /// <summary>OnPropertyChanged method.</summary>
        /// <param name="source">Object target of the assignment.</param>
        /// <param name="e">Change args.</param>
        private static void OnSingleMeterBarsPropertyChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (SymbolStreamPaneEditor)source;
            obj.meterInfos.Clear();
            if (obj.SingleMeterBars == null)
            {
                obj.Visibility = Visibility.Hidden;
                return;
            }

            obj.meterInfos.AddRange(obj.SingleMeterBars.ToArray()); // So we are not bound to the property.

            // Selected bar no valid?
            if (obj.barNo >= 0 &&
                obj.barNo < obj.meterInfos.Count)
            {
                // A fresh meter assignment clears the overload-hold start time and restarts the
                // level from the initial value.
                obj.overloadTimestamp = 0;
                obj.displayDbVal = INIT_DISPLAY_DB_VAL;
                obj.UpdateBookmark();
                obj.Visibility = Visibility.Visible;
            }
            else
            {
                obj.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region MeterInfo

        /// <summary>Gets our meter info or null if invalid.</summary>
        private SingleMeterBarInfo MeterInfo
        {
            get
            {
                return (this.barNo >= 0 && (this.barNo < this.meterInfos.Count) ?
                    this.meterInfos[this.barNo] :
                    null);
            }
        }

        #endregion

        #region Overload0dB/6dB

        #region Overload0dB

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty Overload0dBProperty =
            DependencyProperty.Register(
                nameof(Overload0dB),
                typeof(bool),
                typeof(SymbolStreamPaneEditor),
                new UIPropertyMetadata(false));

        /// <summary>Gets true if any meter of group is overloaded.</summary>
        public bool Overload0dB
        {
            get
            {
                return (bool)this.GetValue(Overload0dBProperty);
            }
        }

        #endregion

        #region Overload6dB

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty Overload6dBProperty =
            DependencyProperty.Register(
                nameof(Overload6dB),
                typeof(bool),
                typeof(SymbolStreamPaneEditor),
                new UIPropertyMetadata(false));

        /// <summary>Gets true if any meter of group is in hold overload state.</summary>
        public bool Overload6dB
        {
            get
            {
                return (bool)this.GetValue(Overload6dBProperty);
            }
        }

        #endregion

        #endregion

        #region PeakHoldVisibility

        /// <summary>Dependency Property descriptor.</summary>
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register(
                nameof(PeakHoldVisibility),
                typeof(Visibility),
                typeof(SymbolStreamPaneEditor),
                new UIPropertyMetadata(
                    Visibility.Visible,
                    OnPeakHoldVisibilityChanged));

        /// <summary>OnPropertyChanged method.</summary>
        /// <param name="source">Object target of the assignment.</param>
        /// <param name="e">Change args.</param>
        private static void OnPeakHoldVisibilityChanged(
            DependencyObject source,
            DependencyPropertyChangedEventArgs e)
        {
            var obj = (SymbolStreamPaneEditor)source;
            obj.peakHoldEnabled = (obj.PeakHoldVisibility == Visibility.Visible);
        }

        /// <summary>Gets or sets whether peak hold indicator is shown.</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Usage",
            "CA1721",
            MessageId = "Peak",
            Justification = "It has meaning to potential customer.")]
        public Visibility PeakHoldVisibility
        {
            get
            {
                return (Visibility)this.GetValue(PeakHoldVisibilityProperty);
            }

            set
            {
                this.SetValue(PeakHoldVisibilityProperty, value);
            }
        }

        #endregion

        #endregion

        #region Overriden Methods

        /// <summary>Called when our render size changes.</summary>
        /// <param name="sizeInfo">Info about old / new size.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // The total travel covers both the tick (overlay) row and the VU (master) row.
            // Auto-sized rows are not included, so the threshold indicators sit outside this
            // height.
            this.vuHeightPx = this.VUMasterGrid.ActualHeight;
            this.tickHeightPx = this.VUOverlayGrid.ActualHeight;
            this.desiredHeightPx = this.vuHeightPx + this.tickHeightPx;
            this.UpdateBookmark();
        }
        #endregion

        #region Private

        /// <summary>
        /// Tick event handler for our refresh timer that expires approximately every
        /// <see cref="MeterSettings.MeterUpdateMs"/>ms.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Provide data for the event.</param>
        /// <remarks>We are actually polling the audio engine to get our meter values.</remarks>
        private void s_refreshTimer_Tick(object sender, System.EventArgs e)
        {
            // Both values start at the initial floor, so with no valid meters the display decays
            // toward it rather than jumping.
            double meterValueDb = INIT_DISPLAY_DB_VAL;
            double meterPeakDb = INIT_DISPLAY_DB_VAL;
            // The 0 dB overload flag is only recomputed here. When there is no valid meter info or
            // the bar is hidden, it keeps its last value.
            if (this.MeterInfo != null &&
                this.IsVisible)
            {
                // Clear latch.
                this.overload0dB = false;

                // Iterate meters in slot group.
                foreach (MeterEntry meter in this.MeterInfo.MeterEntries)
                {
                    // Retrieve data.
                    double[] meterArray = MeterSlots.GetRawAndPeakMeterValue(meter);

                    // Compute meter value.
                    double meterValueTmpDb = double.IsNaN(meterArray[0]) || meterArray[0] <= 0.0
                                                 ? INIT_DISPLAY_DB_VAL
                                                 : 20.0 *
                                                   System.Math.Log10(meterArray[0].RangeLimit(this.lowestDb, this.highestDb));

                    // The peak reading is not clamped to the scale range, unlike the level
                    // reading, so the peak marker can be driven past the highest scale value.
                    // GetMeterFill then receives that value.
                    double meterPeakDbTmp = double.IsNaN(meterArray[1]) || meterArray[1] <= 0.0
                                                ? INIT_DISPLAY_DB_VAL
                                                : 20.0 * System.Math.Log10(meterArray[1]);

                    // Increase meter magnitude display?
                    meterValueDb = System.Math.Max(meterValueDb, meterValueTmpDb);
                    // Across the group, the loudest level and the loudest peak win independently.
                    // They may come from different meters.
                    meterPeakDb = System.Math.Max(meterPeakDb, meterPeakDbTmp);

                    // Latch stuff.
                    if (!this.overload0dB)
                    {
                        // Once any meter reports overload, later meters are not queried for it in
                        // this tick.
                        this.overload0dB = MeterSlots.GetMeterOverload(meter);
                    }
                }
            }

            // Handle meter decay.
            long sample = System.Diagnostics.Stopwatch.GetTimestamp();
            // This is the time since the last tick in seconds. On the very first tick lastSample
            // is null, so the time since the Stopwatch epoch is used. The clamp below then limits
            // the resulting huge step, so the display lands directly on the target.
            double delta = 1.0 * (sample - this.lastSample.GetValueOrDefault()) / System.Diagnostics.Stopwatch.Frequency;
            this.lastSample = sample;

            bool increasing = (meterValueDb >= this.displayDbVal);
            // The rate in dB per second depends on the direction and the current position, so rise
            // and fall speeds can differ along the scale.
            double decay = MeterTableScale.GetScaledDeltaDb(increasing, this.displayDbVal, MeterDisplayType.PEAK_REDUCTION);
            decay *= delta;

            // Compute new cursor position.
            if (increasing)
            {
                // The step is clamped so the display never overshoots the target. For example, at
                // -20 dB with a target of -18 dB and a computed step of +5 dB, it moves only +2
                // dB.
                decay = System.Math.Min(decay, meterValueDb - this.displayDbVal);
            }
            else
            {
                decay = System.Math.Max(decay, meterValueDb - this.displayDbVal);
            }

            // After this the display has moved toward meterValueDb by at most the scaled rate
            // multiplied by the elapsed time.
            this.displayDbVal += decay;

            // Peak hold?
            this.maxMeterValDb = System.Math.Max(meterPeakDb, this.displayDbVal);

            // Handle overload hold.
            if (meterValueDb >= 6.0)
            {
                // While the level stays at or above 6 dB, the hold start time keeps being
                // refreshed. The hold period therefore counts from the last over-level tick.
                this.overload6dB = true;
                this.overloadTimestamp = sample;
            }
            else
            {
                if (this.overload6dB)
                {
                    // A hold duration setting of exactly 61.0 means the hold never expires. It is
                    // mapped to int.MaxValue seconds, a period that is never reached in practice.
                    bool infinite = Singleton<MeterSettings>.Instance.OverloadHoldDuration == 61.0;
                    // Both sides are in Stopwatch ticks. The duration in seconds is multiplied by
                    // Frequency to convert it. For example, 2 s at 10,000,000 ticks per second is
                    // 20,000,000 ticks.
                    if (sample - this.overloadTimestamp > System.Diagnostics.Stopwatch.Frequency *
                        (infinite ? int.MaxValue : Singleton<MeterSettings>.Instance.OverloadHoldDuration))
                    {
                        this.overload6dB = false;
                    }
                }
            }

            // Save new width so that rect can update itself.
            this.UpdateBookmark();
        }

        /// <summary>
        /// Update <see cref="UpperRect"/> and <see cref="LowerRect"/> to the latest value of
        /// <see cref="displayDbVal"/>.
        /// </summary>
        private void SaveWindow()
        {
            // Geometrically convert level dB to onscreen position.  Modify
            // newFillPx in so that scaling function maps to onscreen
            // position at same time, don't need to use newFillPx after this.
            this.newFillPx = MeterTableScale.GetMeterFill(this.displayDbVal, DisplayType);

            // Adjust to fit in mask, being a bit extra careful because I
            // doubt neither an exact 1.0 HeightDIU more 1.0 Fill to be
            // exact.
            this.vuPositionPx = this.newFillPx * this.desiredHeightPx;
            // The position is kept at least one pixel below the full height, so a fill of exactly
            // 1.0 still stays inside the mask.
            if (this.vuPositionPx > this.desiredHeightPx - 1)
            {
                this.vuPositionPx = this.desiredHeightPx - 1;
            }

            if (this.vuPositionPx < 0.0)
            {
                this.vuPositionPx = 0.0;
            }

            // Round this value to nearest pixel to get reliable animation,
            // which occurs only when there is at least one whole pixel
            // change.
            double tmpPy = System.Math.Ceiling(this.desiredHeightPx - this.vuPositionPx);

            // Update animation to new coordinates?
            if (tmpPy != this.oldFillPx)
            {
                // Nothing is written unless the rounded mask height has changed by a whole pixel.
                this.oldFillPx = tmpPy;

                // The mask height is split so that it fills the tick row first and only then
                // spills into the VU row. For example, with a tick row of 20 and a mask of 110,
                // UpperRect gets 20 and LowerRect gets 90.
                if (this.oldFillPx > this.tickHeightPx)
                {
                    this.UpperRect.Value = this.tickHeightPx;
                    this.LowerRect.Value = this.oldFillPx - this.tickHeightPx;
                }
                else
                {
                    this.UpperRect.Value = this.oldFillPx;
                    this.LowerRect.Value = 0.0;
                }
            }
        }

        /// <summary>
        /// Update <see cref="OverloadRect2"/> and <see cref="overloadSlotRectangle"/> to the latest value of
        /// <see cref="peakHoldEnabled"/> and
        /// <see cref="maxMeterValDb"/>.
        /// </summary>
        private void UnregisterContext()
        {
            if (this.peakHoldEnabled)
            {
                // This is the peak marker's distance from the bottom, in pixels across both rows.
                // One pixel is subtracted and the result is floored at 0.
                double overloadSlotFiller = MeterTableScale.GetMeterFill(
                    this.maxMeterValDb,
                    DisplayType) *
                    this.desiredHeightPx - 1;
                if (overloadSlotFiller < 0)
                {
                    overloadSlotFiller = 0;
                }

                // A marker inside the VU row uses overloadSlotRectangle. Above that row,
                // OverloadRect2 in the overlay row is used, offset by the VU row's height. Only
                // one of the two is opaque at a time.
                if (overloadSlotFiller <= this.vuHeightPx - 1.0)
                {
                    if (this.overloadMargin.Bottom != overloadSlotFiller)
                    {
                        this.OverloadRect2.Opacity = 0;
                        this.overloadSlotRectangle.Opacity = 1;
                        // overloadMargin is a struct field reused for both rectangles. Its Bottom
                        // value doubles as the last applied position, which is compared before
                        // each write.
                        this.overloadMargin.Bottom = overloadSlotFiller;
                        this.overloadSlotRectangle.Margin = this.overloadMargin;
                    }
                }
                else
                {
                    if (this.overloadMargin.Bottom != overloadSlotFiller - this.vuHeightPx)
                    {
                        this.OverloadRect2.Opacity = 1;
                        this.overloadSlotRectangle.Opacity = 0;
                        this.overloadMargin.Bottom = overloadSlotFiller - this.vuHeightPx;
                        this.OverloadRect2.Margin = this.overloadMargin;
                    }
                }
            }
        }

        /// <summary>
        /// Update <see cref="OverThreshRect0"/>,
        /// <see cref="OverThreshRect1"/>,
        /// <see cref="OverThreshRect3"/> and
        /// <see cref="OverThreshRect6"/> to the latest value of
        /// <see cref="overload0dB"/> and <see cref="overload6dB"/>.
        /// </summary>
        private void PublishProcess()
        {
            if (this.overload0dB)
            {
                // Each pair is switched together, and only the first rectangle of the pair is
                // checked, so the two must stay in step.
                if (this.OverThreshRect0.Visibility != Visibility.Visible)
                {
                    this.OverThreshRect0.Visibility = Visibility.Visible;
                    this.OverThreshRect3.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (this.OverThreshRect0.Visibility != Visibility.Hidden)
                {
                    this.OverThreshRect0.Visibility = Visibility.Hidden;
                    this.OverThreshRect3.Visibility = Visibility.Hidden;
                }
            }

            // The dependency properties are set on every update so that bindings follow the flags.
            // This is true even when the rectangles did not change.
            this.SetValue(Overload0dBProperty, this.overload0dB);

            if (this.overload6dB)
            {
                if (this.OverThreshRect1.Visibility != Visibility.Visible)
                {
                    this.OverThreshRect1.Visibility = Visibility.Visible;
                    this.OverThreshRect6.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (this.OverThreshRect1.Visibility != Visibility.Hidden)
                {
                    this.OverThreshRect1.Visibility = Visibility.Hidden;
                    this.OverThreshRect6.Visibility = Visibility.Hidden;
                }
            }

            this.SetValue(Overload6dBProperty, this.overload6dB);
        }

        private void UpdateBookmark()
        {
            // The level masks, the peak marker and the threshold indicators are all refreshed from
            // the current fields in a single pass.
            this.SaveWindow();
            this.UnregisterContext();
            this.PublishProcess();
        }

        #region Frozen Private Methods

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "StyleCop.CSharp.LayoutRules",
            "SA1511:StaticElementDocumentationHeadersMustNotBeFollowedByBlankLine",
            Justification = "Automatically suppressed during product v5.0 remediation.")]
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            // Want to register with timer, but only if visible!
            if (this.IsVisible)
            {
                this.displayDbVal = INIT_DISPLAY_DB_VAL;
                this.maxMeterValDb = INIT_DISPLAY_DB_VAL;
                this.UpdateBookmark();
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= this.s_refreshTimer_Tick;
                    s_refreshTimer.Tick += this.s_refreshTimer_Tick;
                }
            }
        }

        private void OnUnload(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= this.s_refreshTimer_Tick;
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Want to start timer when we become visible.
            if (this.IsVisible)
            {
                // A tick runs at once so the display is current before the next timer interval. It
                // also updates lastSample, so the first timed tick gets a short elapsed time.
                this.s_refreshTimer_Tick(sender, null);
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= this.s_refreshTimer_Tick;
                    s_refreshTimer.Tick += this.s_refreshTimer_Tick;
                }
            }
            else
            {
                // Want to stop timer when we are no longer visible so that we are not using
                // resources.
                if (s_refreshTimer != null)
                {
                    s_refreshTimer.Tick -= this.s_refreshTimer_Tick;
                }
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// CompressorMeterBar Class for our standard style VU with colored peak meter.
    /// Includes Peak overload functionality.
    /// </summary>
    internal partial class DirectoryProviderPaneEditor : CompressorMeterBar, IHandlesMeterBarUpdates
    {
        /// <summary>Constructor.</summary>
        public DirectoryProviderPaneEditor()
        {
            // Registering itself as the mask handler means the base class sends level changes to
            // UpdateMeterBarLevel on this instance.
            this.InitializeComponent();

            // Plug mask handler onto this class, this will auto register it with us.
            this.AddBarMaskHandler(this);
        }

        #region Dependency Properties

        #region ZoomMode

        /// <summary>Dependency property descriptor.</summary>
        public static readonly System.Windows.DependencyProperty ZoomModeProperty =
            System.Windows.DependencyProperty.Register(
                "ZoomMode",
                typeof(bool),
                typeof(DirectoryProviderPaneEditor),
                new PropertyMetadata(false));

        /// <summary>
        /// <c>ZoomMode</c> is a <see cref="bool"/> property that determines how the <see cref="PlotMaskLength"/>
        /// property affects the appearance of this instance.  If <c>false</c>, then the
        /// displayed value of <c>PlotMaskLength</c> is incorporated into the width of this
        /// instance.  If <c>true</c>, the width property of this instance is set to something
        /// large so that the <c>PlotMaskLength</c> property covers a "reasonable" range.
        /// See the <see cref="CompressorMeterBar"/> class description for more details.
        /// </summary>
        /// <value>A <see cref="bool"/> value that affects this instance behavior.</value>
        public bool ZoomMode
        {
            // This only stores the flag. Any effect on width comes from code outside this class.
            get
            {
                return (bool)this.GetValue(ZoomModeProperty);
            }

            set
            {
                this.SetValue(ZoomModeProperty, value);
            }
        }

        #endregion

        #endregion

        #region IHandlesMeterBarUpdates Members

#pragma warning disable RECS0165
        /// <summary>
        /// Method call by our parent mask holder classes, so we don't have to keep a reference to
        /// it.
        /// </summary>
        /// <param name="newlevel">The new level for this compressor.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "System.Windows.Threading.DispatcherExtensions.BeginInvoke(System.Windows.Threading.Dispatcher,System.Action)",
            Justification = "Sender and events arguments are always real.")]
        public void UpdateMeterBarLevel(double newlevel)
#pragma warning restore RECS0165
        {
            // Delegate synchronization to main thread.
            this.Dispatcher.BeginInvoke(
                new System.Action(() => this.PlotMaskLength = newlevel));
        }

        /// <summary>
        /// Ignored by this meter since its size is fixed.  Method call by our
        /// parent mask holder classes, so we don't have to keep a reference to
        /// it.
        /// </summary>
        /// <param name="width">The new width of the parent element.</param>
        /// <param name="height">The new height of the parent element.</param>
        public void UpdateMeterBarDimensions(double width, double height)
        {
            // Ignore dimensions since this meter is fixed size.
        }

        /// <summary>
        /// Ignored by this meter since its direction is fixed.  Method call by
        /// our parent mask holder classes, so we don't have to keep a reference
        /// to it.
        /// </summary>
        /// <param name="direction">The new mask draw direction.</param>
        public void UpdateDrawDirection(MaskDrawDirection direction)
        {
            // Ignore draw direction since this meter is fixed orientation.
        }

        /// <summary>Call by our parent to update the brush.</summary>
        /// <param name="newBrush">The new brush for us to use.</param>
        public void UpdateBarMaskBrush(Brush newBrush)
        {
        }

        /// <summary>Call by our parent to update the brush.</summary>
        /// <param name="newBrush">The new brush for us to use.</param>
        public void UpdateBarBgndBrush(Brush newBrush)
        {
        }
        #endregion
    }
}
