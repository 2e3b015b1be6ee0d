/*
 * Draws a needle meter in WPF and animates it from a shared timer. Dependency properties feed a
 * MeteredValue and set the scale geometry. Canvas size-changed handlers rebuild the tick labels,
 * range-fill arc, window overlay, needle, case bevels and disabled-glass lines from one computed
 * pivot radius. All instances subscribe to one static 8 ms DispatcherTimer while loaded and
 * visible. Each tick reads the metered value and maps it to an angle. The needle jumps toward
 * higher readings and eases back toward lower ones. An optional LED hue flips to a peak colour,
 * holds, then fades back.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIRORA.MeterSlotsLib;
using PRIRORA.DisplayUtils.Meters;
using PRIRORA.UtilsLib.Ranges;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for GenericNeedleMeter.xaml
    /// </summary>
    public partial class GenericNeedleMeter : MeterView
    {
        /// <summary>
        /// Timer period in milliseconds. The release smoothing in UpdateAnimSpeed and the hue step
        /// in UpdateHuePerRefresh are both scaled per tick of this period, so changing it changes
        /// neither their timing in real time.
        /// </summary>
        private const double RefreshMs = 8;
        /// <summary>
        /// One timer shared by every meter instance. It is created enabled in the static
        /// constructor and never stopped. Instances only add or remove their Tick handler.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;

        /// <summary>
        /// Frozen in the static constructor, so this one default instance can serve as the shared
        /// default value for every meter's ScaleBrush.
        /// </summary>
        private static readonly SolidColorBrush s_defaultScaleBrush = new SolidColorBrush(Color.FromRgb(187, 193, 193));

        /// <summary>
        /// Hues are in degrees as used by GetLEDColour: 120 gives pure green and 0 gives pure red.
        /// </summary>
        private const double GreenHue = 120;
        private const double RedHue = 0;

        /// <summary>
        /// Each change is pushed into _meteredValue. The constructor copies the default value in,
        /// because the callback only fires on a change.
        /// </summary>
        public static readonly DependencyProperty SlotValueConversionMethodProperty =
            DependencyProperty.Register("SlotValueConversionMethod", typeof(MeteredValue.SlotValueConversionMethod),
            typeof(GenericNeedleMeter), new PropertyMetadata(MeteredValue.SlotValueConversionMethod.LinearToDb,
            (c, e) => ((GenericNeedleMeter)c).OnSlotValueConversionMethodChanged()));

        public static readonly DependencyProperty MultiSlotCombinationMethodProperty =
            DependencyProperty.Register("MultiSlotCombinationMethod", typeof(MeteredValue.MultiSlotCombinationMethod), 
            typeof(GenericNeedleMeter), new PropertyMetadata(MeteredValue.MultiSlotCombinationMethod.Average, 
            (c, e) => ((GenericNeedleMeter)c).OnMultiSlotCombinationMethodChanged()));

        /// <summary>
        /// Changing the meter type reselects release speed, needle and LED inversion, and rebuilds
        /// the scale labels, because all of these depend on MeterTableScale lookups keyed by this
        /// value.
        /// </summary>
        public static readonly DependencyProperty MeterTypeProperty =
            DependencyProperty.Register("MeterType", typeof(MeterDisplayType), typeof(GenericNeedleMeter), new PropertyMetadata(MeterDisplayType.BbcPpm, (c, e) => ((GenericNeedleMeter)c).OnMeterTypeChanged()));

        public static readonly DependencyProperty UseAbsValueScaleLabelsProperty =
            DependencyProperty.Register("UseAbsValueScaleLabels", typeof(bool),
            typeof(GenericNeedleMeter), new PropertyMetadata(false, (c, e) => ((GenericNeedleMeter)c).UpdateScaleLabels()));

        public static readonly DependencyProperty UnitsProperty =
            DependencyProperty.Register("Units", typeof(string), typeof(GenericNeedleMeter), new PropertyMetadata("dB"));

        public static readonly DependencyProperty LegendProperty =
            DependencyProperty.Register("Legend", typeof(string), typeof(GenericNeedleMeter), new PropertyMetadata(""));

        public static readonly DependencyProperty ScaleBrushProperty =
            DependencyProperty.Register("ScaleBrush", typeof(Brush), typeof(GenericNeedleMeter), new PropertyMetadata(s_defaultScaleBrush));

        public static readonly DependencyProperty NeedleBrushProperty =
            DependencyProperty.Register("NeedleBrush", typeof(Brush), typeof(GenericNeedleMeter), new PropertyMetadata(Brushes.White));

        public static readonly DependencyProperty AngleRangeProperty =
            DependencyProperty.Register("AngleRange", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(90.0, (c, e) => ((GenericNeedleMeter)c).OnAngleRangeChanged()));

        /// <summary>
        /// Value the needle rests at when hidden or not metering. It is also handed to
        /// _meteredValue as its NullValue.
        /// </summary>
        public static readonly DependencyProperty RestingValueProperty =
            DependencyProperty.Register("RestingValue", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).OnRestingValueChanged()));

        /// <summary>
        /// Release time constant in ms. Zero means no smoothing: the needle follows the value
        /// immediately on each tick.
        /// </summary>
        public static readonly DependencyProperty ReleaseMsProperty =
            DependencyProperty.Register("ReleaseMs", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).UpdateAnimSpeed()));

        public static readonly DependencyProperty LedPeakThresholdProperty =
            DependencyProperty.Register("LedPeakThreshold", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0));

        /// <summary>
        /// Zero or less disables the LED peak logic in RefreshTimerCallback entirely.
        /// </summary>
        public static readonly DependencyProperty LedPeakHoldSecondsProperty =
            DependencyProperty.Register("LedPeakHoldSeconds", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).OnLedPeakHoldSecondsChanged()));

        public static readonly DependencyProperty LedPeakThresholdColourHueProperty =
            DependencyProperty.Register("LedPeakThresholdColourHue", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).UpdateHuePerRefresh()));

        public static readonly DependencyProperty DefaultLedColourHueProperty =
            DependencyProperty.Register("DefaultLedColourHue", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(GreenHue, (c, e) => ((GenericNeedleMeter)c).UpdateHuePerRefresh()));

        /// <summary>
        /// Time for the LED hue to travel from the peak hue back to the default hue once the hold
        /// expires. It is used as a divisor in UpdateHuePerRefresh.
        /// </summary>
        public static readonly DependencyProperty LedPeakReleaseMsProperty =
            DependencyProperty.Register("LedPeakReleaseMs", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(250.0, (c, e) => ((GenericNeedleMeter)c).UpdateHuePerRefresh()));

        public static readonly DependencyProperty RangeFillMinProperty =
            DependencyProperty.Register("RangeFillMin", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).UpdateRangeFill()));

        public static readonly DependencyProperty RangeFillMaxProperty =
            DependencyProperty.Register("RangeFillMax", typeof(double), typeof(GenericNeedleMeter), new PropertyMetadata(0.0, (c, e) => ((GenericNeedleMeter)c).UpdateRangeFill()));

        public static readonly DependencyProperty ShowRangeFillProperty =
            DependencyProperty.Register("ShowRangeFill", typeof(bool), typeof(GenericNeedleMeter), new PropertyMetadata(false, (c, e) => ((GenericNeedleMeter)c).UpdateRangeFill()));

        /// <summary>
        /// Registered without a callback and wrapped by a private property. UpdateLedColour creates
        /// the brush on first use and then only recolours it.
        /// </summary>
        public static readonly DependencyProperty RangeFillBrushProperty =
            DependencyProperty.Register("RangeFillBrush", typeof(SolidColorBrush), typeof(GenericNeedleMeter), new PropertyMetadata((PropertyChangedCallback)null));

        public static readonly DependencyProperty UseWindowOverlayProperty =
            DependencyProperty.Register("UseWindowOverlay", typeof(bool), typeof(GenericNeedleMeter), new PropertyMetadata(false, (c, e) => ((GenericNeedleMeter)c).OnUseWindowOverlayChanged()));

        static GenericNeedleMeter()
        {
            s_defaultScaleBrush.Freeze();
            // Send is the highest dispatcher priority, so ticks are serviced ahead of normal UI
            // work. The 8 ms interval is a request; actual ticks can arrive later.
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send) { Interval = TimeSpan.FromMilliseconds(RefreshMs), IsEnabled = true };
        }

        readonly MeteredValue _meteredValue = new MeteredValue();
        double _hue = GreenHue;

        /// <summary>
        /// The order matters here. UpdateScaleAngle must run before ResetNeedle, because
        /// NeedleAngleFromValue uses the root angles. At construction the canvases have zero size,
        /// so the geometry methods return early. The real layout happens in the SizeChanged
        /// handlers.
        /// </summary>
        public GenericNeedleMeter()
        {
            InitializeComponent();

            // Property-changed callbacks do not fire for defaults, so the current values are
            // copied into the metered value here by hand.
            _meteredValue.NullValue = RestingValue;
            _meteredValue.ConversionMethod = SlotValueConversionMethod;
            _meteredValue.CombinationMethod = MultiSlotCombinationMethod;

            UpdateLedColour();
            UpdateBackgroundColours();
            UpdateScaleAngle();
            UpdateScale();
            UpdateAnimSpeed();
            UpdateLedPeakInversion();
            UpdateHuePerRefresh();
            UpdateMeterInfo();
            ResetNeedle();
        }

        public MeteredValue.SlotValueConversionMethod SlotValueConversionMethod
        {
            get => (MeteredValue.SlotValueConversionMethod)GetValue(SlotValueConversionMethodProperty);
            set => SetValue(SlotValueConversionMethodProperty, value);
        }

        void OnSlotValueConversionMethodChanged() => _meteredValue.ConversionMethod = SlotValueConversionMethod;

        public MeteredValue.MultiSlotCombinationMethod MultiSlotCombinationMethod
        {
            get => (MeteredValue.MultiSlotCombinationMethod)GetValue(MultiSlotCombinationMethodProperty);
            set => SetValue(MultiSlotCombinationMethodProperty, value);
        }

        void OnMultiSlotCombinationMethodChanged() => _meteredValue.CombinationMethod = MultiSlotCombinationMethod;

        public MeterDisplayType MeterType
        {
            get => (MeterDisplayType)GetValue(MeterTypeProperty);
            set => SetValue(MeterTypeProperty, value);
        }

        void OnMeterTypeChanged()
        {
            UpdateAnimSpeed();
            UpdateLedPeakInversion();
            UpdateScaleLabels();
        }

        public bool UseAbsValueScaleLabels
        {
            get => (bool)GetValue(UseAbsValueScaleLabelsProperty);
            set => SetValue(UseAbsValueScaleLabelsProperty, value);
        }

        public string Units
        {
            get => (string)GetValue(UnitsProperty);
            set => SetValue(UnitsProperty, value);
        }

        public string Legend
        {
            get => (string)GetValue(LegendProperty);
            set => SetValue(LegendProperty, value);
        }

        public Brush ScaleBrush
        {
            get => (Brush)GetValue(ScaleBrushProperty);
            set => SetValue(ScaleBrushProperty, value);
        }

        public Brush NeedleBrush
        {
            get => (Brush)GetValue(NeedleBrushProperty);
            set => SetValue(NeedleBrushProperty, value);
        }

        public double AngleRange
        {
            get => (double)GetValue(AngleRangeProperty);
            set => SetValue(AngleRangeProperty, value);
        }

        private void OnAngleRangeChanged()
        {
            UpdateScaleAngle();
            UpdateScale();
        }

        public double RestingValue
        {
            get => (double)GetValue(RestingValueProperty);
            set => SetValue(RestingValueProperty, value);
        }

        void OnRestingValueChanged() => _meteredValue.NullValue = RestingValue;

        public double ReleaseMs
        {
            get => (double)GetValue(ReleaseMsProperty);
            set => SetValue(ReleaseMsProperty, value);
        }

        public double LedPeakThreshold
        {
            get => (double)GetValue(LedPeakThresholdProperty);
            set => SetValue(LedPeakThresholdProperty, value);
        }

        public double LedPeakHoldSeconds
        {
            get => (double)GetValue(LedPeakHoldSecondsProperty);
            set => SetValue(LedPeakHoldSecondsProperty, value);
        }

        void OnLedPeakHoldSecondsChanged()
        {
            // Converts seconds to Stopwatch ticks once, so the timer callback can compare raw
            // timestamps. For example, 1.5 s becomes 1.5 × Stopwatch.Frequency ticks.
            _ledPeakHoldStopwatchTicks = (long)(LedPeakHoldSeconds * Stopwatch.Frequency);
            // Clears any hold in progress so the new hold length applies from the next peak.
            ResetLedColour();
        }

        public double LedPeakThresholdColourHue
        {
            get => (double)GetValue(LedPeakThresholdColourHueProperty);
            set => SetValue(LedPeakThresholdColourHueProperty, value);
        }

        public double DefaultLedColourHue
        {
            get => (double)GetValue(DefaultLedColourHueProperty);
            set => SetValue(DefaultLedColourHueProperty, value);
        }

        public double LedPeakReleaseMs
        {
            get => (double)GetValue(LedPeakReleaseMsProperty);
            set => SetValue(LedPeakReleaseMsProperty, value);
        }

        public double RangeFillMin
        {
            get => (double)GetValue(RangeFillMinProperty);
            set => SetValue(RangeFillMinProperty, value);
        }

        public double RangeFillMax
        {
            get => (double)GetValue(RangeFillMaxProperty);
            set => SetValue(RangeFillMaxProperty, value);
        }

        public bool ShowRangeFill
        {
            get => (bool)GetValue(ShowRangeFillProperty);
            set => SetValue(ShowRangeFillProperty, value);
        }

        /// <summary>
        /// Private wrapper. XAML reaches the brush through the dependency property; the code sets
        /// it lazily in UpdateLedColour.
        /// </summary>
        SolidColorBrush RangeFillBrush
        {
            get => (SolidColorBrush)GetValue(RangeFillBrushProperty);
            set => SetValue(RangeFillBrushProperty, value);
        }

        public bool UseWindowOverlay
        {
            get => (bool)GetValue(UseWindowOverlayProperty);
            set => SetValue(UseWindowOverlayProperty, value);
        }

        /// <summary>
        /// The overlay mode changes the scale box height and the clip regions. Every piece of
        /// geometry that uses those values is therefore rebuilt.
        /// </summary>
        private void OnUseWindowOverlayChanged()
        {
            UpdateScaleLabels();
            UpdateRangeFill();
            UpdateWindowOverlay();
            UpdateNeedle();
            UpdateBackgroundColours();
        }

        /// <summary>
        /// The box is taller with the overlay, which moves the tick lines and the needle tip
        /// further from the pivot.
        /// </summary>
        double ScaleBoxHeight => UseWindowOverlay ? 36 : 32;

        const double ScaleLineLength = 18;
        const double ScaleLineWidth = 2;
        const double ScaleTextBlockHeight = 12;
        const double ScaleBoxWidth = 20;
        const double NeedleWidth = 3;

        /// <summary>
        /// Fraction of a tick line's length that the needle tip reaches into. With 18-unit lines
        /// this is 9 units.
        /// </summary>
        const double NeedleScaleLineOverlap = 0.5;

        const double CanvasMargin = 6;

        const double CaseOuterWidth = 4;
        const double CaseInnerWidth = 2;

        /// <summary>
        /// Fraction of the remaining gap the needle closes per tick while falling. A value of 1
        /// means it jumps straight to the target.
        /// </summary>
        double _animSpeed;
        double _rootAngleLeft, _rootAngleRight;
        /// <summary>
        /// Distance from the rotation pivot to the top edge of the scale boxes. Zero means the
        /// layout is not yet known, and the geometry methods then skip their work.
        /// </summary>
        double _radius = 0;

        void OnScaleCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateScale();
        void OnRangeFillCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateRangeFill();
        void OnWindowOverlayCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateWindowOverlay();
        void OnNeedleCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateNeedle();
        void OnCaseCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateCase();
        void OnDisabledGlassCanvasSizeChanged(object sender, SizeChangedEventArgs e) => UpdateDisabledGlass();

        /// <summary>
        /// Removing the handler before adding it keeps one subscription even if Loaded fires more
        /// than once. Removing a handler that is not attached does nothing.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            _meteredValue.Reset();
            ResetNeedle();
            s_refreshTimer.Tick -= RefreshTimerCallback;
            s_refreshTimer.Tick += RefreshTimerCallback;
        }

        void OnUnloaded(object sender, RoutedEventArgs e) => s_refreshTimer.Tick -= RefreshTimerCallback;

        /// <summary>
        /// A hidden meter stops receiving ticks and its needle parks at the resting value, so it
        /// does not show a stale reading when shown again.
        /// </summary>
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            s_refreshTimer.Tick -= RefreshTimerCallback;

            if (IsVisible)
            {
                s_refreshTimer.Tick += RefreshTimerCallback;
            }
            else
            {
                ResetNeedle();
            }
        }

        protected override void OnSingleMeterBarsPropertyChanged()
        {
            UpdateMeterInfo();
        }

        private void UpdateMeterInfo()
        {
            // Only the first bar is metered. A null or empty collection gives null, because a null
            // count compared with >= 1 is false.
            _meteredValue.MeterInfo = (SingleMeterBars?.Count >= 1) ? SingleMeterBars[0] : null;
            // Reset so the previous bar's state is not blended into the new one.
            _meteredValue.Reset();
        }

        void UpdateAnimSpeed()
        {
            // Exponential decay per 8 ms tick. For example, ReleaseMs 100 gives 1 − e^(−0.08) ≈
            // 0.077, so each tick closes about 7.7% of the distance to a lower target. This also
            // refreshes _isInverted, which the timer uses to decide which direction counts as
            // rising.
            _animSpeed = ReleaseMs.Equals(0) ? 1 : 1 - Math.Exp(-RefreshMs / ReleaseMs);
            _isInverted = MeterTableScale.IsInverted(MeterType);
        }

        bool _isInverted;
        bool _isLedPeakInverted;

        void UpdateLedPeakInversion()
        {
            _isLedPeakInverted = MeterTableScale.IsInverted(MeterType);
        }

        /// <summary>
        /// Hue change per tick during the fade back. With a default of 120, a peak hue of 0 and 250
        /// ms, this gives 120 × 8 / 250 = 3.84 per tick, so the hue returns in about 31 ticks. The
        /// sign shows which way the hue travels.
        /// </summary>
        void UpdateHuePerRefresh()
        {
            _huePerRefresh = (DefaultLedColourHue - LedPeakThresholdColourHue) * RefreshMs / LedPeakReleaseMs;
        }

        void UpdateScaleAngle()
        {
            // The scale is symmetric about straight up. For example, AngleRange 90 gives a range
            // of −45° to +45°.
            _rootAngleRight = 0.5 * AngleRange;
            _rootAngleLeft = -_rootAngleRight;
        }

        /// <summary>
        /// Maps a value to a needle angle through the table fill for the current meter type.
        /// Inverted types flip the fill, so full fill lands on the left. Example: with fill 0.25,
        /// not inverted, and a 90° range, the angle is −45 + 0.25 × 90 = −22.5°. The result is
        /// passed through RangeLimit with the two root angles as its bounds.
        /// </summary>
        double NeedleAngleFromValue(double value)
        {
            double fill = MeterTableScale.GetMeterFill(value, MeterType);
            double suboptimalFill = MeterTableScale.IsInverted(MeterType) ? 1 - fill : fill;
            return RangeLimitHelper.RangeLimit(_rootAngleLeft + suboptimalFill * (_rootAngleRight - _rootAngleLeft), _rootAngleLeft, _rootAngleRight);
        }

        void UpdateScale()
        {
            var canvasActualWidth = ScaleCanvas.ActualWidth;
            var angleRange = AngleRange;

            if (canvasActualWidth.Equals(0) || angleRange.Equals(0))
            {
                _radius = 0;
                return;
            }

            // Solves R·sin(θ) + (box width / 2)·cos(θ) = canvas width / 2 − margin, where θ is
            // half the angle range. This makes the outermost rotated label box touch the side
            // margin. Example: width 200 and range 90 give (100 − 7.07 − 6) / 0.707 ≈ 122.9.
            var radius = 0.5 * canvasActualWidth - 0.5 * ScaleBoxWidth * Math.Cos(0.5 * angleRange * DEGS_TO_RADS);

            radius -= CanvasMargin;

            _radius = radius / Math.Sin(0.5 * angleRange * DEGS_TO_RADS);

            // The radius has changed, so every arc and the needle derived from it are rebuilt.
            UpdateScaleLabels();
            UpdateRangeFill();
            UpdateWindowOverlay();
            UpdateNeedle();
        }

        void UpdateScaleLabels()
        {
            var canvasActualWidth = ScaleCanvas.ActualWidth;
            var radius = _radius;

            if (canvasActualWidth.Equals(0) || radius <= 0)
            {
                return;
            }

            // Keeps the child at index 0 and drops the label boxes generated on earlier calls
            // before new ones are added.
            ScaleCanvas.Children.RemoveRange(1, ScaleCanvas.Children.Count - 1);

            foreach (double value in MeterTableScale.Labels(MeterType))
            {
                // Each label is a box holding a tick line at the bottom and the text at the top.
                // The whole box is rotated about a point `radius` below its top centre, which is
                // the shared pivot at (canvas centre, CanvasMargin + radius).
                Canvas boxCanvas = new Canvas { Width = ScaleBoxWidth, Height = ScaleBoxHeight };

                Rectangle line = new Rectangle { Width = ScaleLineWidth, Height = ScaleLineLength };
                // Bindings to this control mean later changes of ScaleBrush or font reach the
                // existing labels without a rebuild.
                line.SetBinding(Shape.FillProperty, new Binding { Source = this, Path = new PropertyPath(ScaleBrushProperty) });
                boxCanvas.Children.Add(line);
                Canvas.SetLeft(line, 0.5 * (ScaleBoxWidth - ScaleLineWidth));
                Canvas.SetTop(line, ScaleBoxHeight - ScaleLineLength);

                double labelText = UseAbsValueScaleLabels ? Math.Abs(value) : value;
                // The text is formatted with the invariant culture, so the number does not depend
                // on the user's locale.
                var textBlock = new TextBlock { Width = ScaleBoxWidth, Height = ScaleTextBlockHeight, FontWeight=FontWeights.Normal, TextAlignment=TextAlignment.Center, Text = labelText.ToString(CultureInfo.InvariantCulture) };
                textBlock.SetBinding(TextBlock.FontFamilyProperty, new Binding { Source = this, Path = new PropertyPath(FontFamilyProperty) });
                textBlock.SetBinding(TextBlock.FontSizeProperty, new Binding { Source = this, Path = new PropertyPath(FontSizeProperty) });
                textBlock.SetBinding(TextBlock.ForegroundProperty, new Binding { Source = this, Path = new PropertyPath(ScaleBrushProperty) });
                boxCanvas.Children.Add(textBlock);

                ScaleCanvas.Children.Add(boxCanvas);

                Canvas.SetLeft(boxCanvas, 0.5 * (canvasActualWidth - ScaleBoxWidth));
                Canvas.SetTop(boxCanvas, CanvasMargin);
                boxCanvas.RenderTransform = new RotateTransform(NeedleAngleFromValue(value), ScaleBoxWidth * 0.5, radius);
            }

            LegendTextBlock.SetValue(Canvas.BottomProperty, 8.0);
            LegendTextBlock.Width = canvasActualWidth;
        }

        /// <summary>
        /// Equals π/180.
        /// </summary>
        static double DEGS_TO_RADS = 0.017453292519943295;

        /// <summary>
        /// Zero degrees points straight up, because WPF y grows downward, and positive angles turn
        /// clockwise. Example: radius 10 at 90° gives origin + (10, 0).
        /// </summary>
        Point RadialOffset(Point origin, double radius, double angle)
        {
            double x = radius * Math.Sin(angle * DEGS_TO_RADS);
            double y = -radius * Math.Cos(angle * DEGS_TO_RADS);

            return origin + new Vector(x, y);
        }

        void UpdateRangeFill()
        {
            if (!ShowRangeFill)
            {
                return;
            }

            var radius = _radius;
            var wideLaneActualWidth = WideLane.ActualWidth;

            if (wideLaneActualWidth.Equals(0) || radius <= 0)
            {
                return;
            }

            double outerRadius;
            double innerRadius;

            if (UseWindowOverlay)
            {
                // With the overlay, the fill becomes a wedge from the pivot to the box tops,
                // clipped by NeedleCrop.
                outerRadius = radius;
                innerRadius = 0;
                WideLane.Clip = NeedleCrop;
            }
            else
            {
                // These radii match the span of the tick lines. A line's top sits ScaleBoxHeight −
                // ScaleLineLength below the box top. With 32 and 18, the outer radius is radius −
                // 14 and the inner radius is radius − 32.
                outerRadius = radius - ScaleBoxHeight + ScaleLineLength;
                innerRadius = outerRadius - ScaleLineLength;
                WideLane.Clip = null;
            }

            var a = NeedleAngleFromValue(RangeFillMin);
            var b = NeedleAngleFromValue(RangeFillMax);

            // Same pivot the label boxes rotate about, so the fill lines up with the ticks.
            Point origin = new Point(0.5 * wideLaneActualWidth, CanvasMargin + radius);

            RangeArcBeginning.StartPoint = RadialOffset(origin, outerRadius, a);
            RangeArcOuterEnd.Point = RadialOffset(origin, outerRadius, b);
            RangeArcInnerEnd.Point = RadialOffset(origin, innerRadius, b);
            RangeArcInnerBeginning.Point = RadialOffset(origin, innerRadius, a);

            // The arc size is the radius of the circle, so each segment follows the scale's
            // circle.
            RangeArcOuterEnd.Size = new Size(outerRadius, outerRadius);
            RangeArcInnerBeginning.Size = new Size(innerRadius, innerRadius);
        }

        void UpdateWindowOverlay()
        {
            if (!UseWindowOverlay)
            {
                return;
            }

            var radius = _radius;
            var windowOverlayActualWidth = WindowOverlay.ActualWidth;

            if (windowOverlayActualWidth.Equals(0) || radius <= 0)
            {
                return;
            }

            // With a box height of 36, the outer edge sits at radius − 15, halfway into the gap
            // between the text and the tick line. The inner edge sits at radius − 54.
            double outerRadius = radius - ScaleBoxHeight + ScaleLineLength + 0.5 * (ScaleBoxHeight - ScaleLineLength - ScaleTextBlockHeight);
            double innerRadius = radius - ScaleBoxHeight - ScaleLineLength;

            // The window extends 5% of the angle range past each end. For example, 90° gives
            // −49.5° to +49.5°.
            var a = _rootAngleLeft - 0.05 * AngleRange;
            var b = _rootAngleRight + 0.05 * AngleRange;

            Point origin = new Point(0.5 * windowOverlayActualWidth, CanvasMargin + radius);

            WindowOverlayArcBeginning.StartPoint = RadialOffset(origin, outerRadius, a);
            WindowOverlayArcOuterEnd.Point = RadialOffset(origin, outerRadius, b);
            WindowOverlayArcInnerEnd.Point = RadialOffset(origin, innerRadius, b);
            WindowOverlayArcInnerBeginning.Point = RadialOffset(origin, innerRadius, a);

            WindowOverlayArcOuterEnd.Size = new Size(outerRadius, outerRadius);
            WindowOverlayArcInnerBeginning.Size = new Size(innerRadius, innerRadius);

            WindowOverlay.Clip = NeedleCrop;
        }

        void UpdateNeedle()
        {
            var radius = _radius;
            var needleCanvasActualWidth = NeedleCanvas.ActualWidth;
            var needleCanvasActualHeight = NeedleCanvas.ActualHeight;

            if (needleCanvasActualWidth.Equals(0) || needleCanvasActualHeight.Equals(0) || radius <= 0)
            {
                return;
            }

            // Needle length from the pivot up to partway into the tick lines. Example: box height
            // 32 gives radius − 32 + 9 = radius − 23.
            double boxHeight = radius - ScaleBoxHeight + NeedleScaleLineOverlap * ScaleLineLength;

            // A non-positive length leaves the needle's previous size and position in place.
            if (boxHeight > 0)
            {
                Needle.SetValue(Canvas.TopProperty, CanvasMargin + (radius - boxHeight));
                Needle.SetValue(Canvas.LeftProperty, 0.5 * (needleCanvasActualWidth - NeedleWidth));
                Needle.Width = NeedleWidth;
                Needle.Height = boxHeight;

                // Rotation centre at the needle's bottom middle, which is the shared pivot at
                // CanvasMargin + radius.
                NeedleRotateTransform.CenterX = NeedleWidth * 0.5;
                NeedleRotateTransform.CenterY = boxHeight;
            }

            if (UseWindowOverlay)
            {
                NeedleCanvas.Clip = NeedleCrop;
            }
            else
            {
                // Without the overlay, the needle is clipped to its own canvas bounds.
                NeedleCanvas.Clip = new RectangleGeometry(new Rect(0, 0, needleCanvasActualWidth, needleCanvasActualHeight));
            }
        }

        void ResetNeedle()
        {
            NeedleRotateTransform.Angle = NeedleAngleFromValue(RestingValue);

            ResetLedColour();
        }

        /// <summary>
        /// Hold length in Stopwatch ticks, and the timestamp when the current hold ends. Zero means
        /// any time is already past the hold.
        /// </summary>
        long _ledPeakHoldStopwatchTicks;
        long _ledPeakHoldEndTicks;
        double _huePerRefresh;

        /// <summary>
        /// Also ends any hold. UpdateLedColour is only called when the hue actually changes, to
        /// avoid rewriting the gradient stops.
        /// </summary>
        void ResetLedColour()
        {
            _ledPeakHoldEndTicks = 0;

            if (!_hue.Equals(DefaultLedColourHue))
            {
                _hue = DefaultLedColourHue;
                UpdateLedColour();
            }
        }

        /// <summary>
        /// The parameters have defaults so the method can also be called directly without event
        /// arguments.
        /// </summary>
        void RefreshTimerCallback(object sender = null, EventArgs e = null)
        {
            if (IsVisible)
            {
                if (MeterIn)
                {
                    _meteredValue.Refresh();

                    double a = NeedleAngleFromValue(_meteredValue.Value);

                    // Rising readings are applied at once: a larger angle for normal meters, a
                    // smaller one for inverted meters. Falling readings ease by _animSpeed. A
                    // value of 1 always jumps.
                    if (_animSpeed.Equals(1) || (_isInverted && (a <= NeedleRotateTransform.Angle)) || (!_isInverted && (a >= NeedleRotateTransform.Angle)))
                    {
                        NeedleRotateTransform.Angle = a;
                    }
                    else
                    {
                        NeedleRotateTransform.Angle += ((a - NeedleRotateTransform.Angle) * _animSpeed);
                    }

                    if (LedPeakHoldSeconds > 0)
                    {
                        // Starts from the current hue. If neither branch below changes it, no
                        // recolour happens.
                        double newHue = _hue;

                        // Get time
                        long currentTicks = Stopwatch.GetTimestamp();

                        // Trigger lighting
                        if ((_isLedPeakInverted && (_meteredValue.Value <= LedPeakThreshold)) || (!_isLedPeakInverted && (_meteredValue.Value >= LedPeakThreshold)))
                        {
                            // Each tick at or past the threshold restarts the hold, so the peak
                            // colour stays until the value has been below the threshold for the
                            // whole hold time.
                            _ledPeakHoldEndTicks = currentTicks + _ledPeakHoldStopwatchTicks;
                            newHue = LedPeakThresholdColourHue;
                        }
                        // Check for peak hold time elapse
                        else if (currentTicks >= _ledPeakHoldEndTicks)
                        { 
                            // Calculate new colour
                            newHue += _huePerRefresh;
                            // Prevent over shoot
                            if (_huePerRefresh < 0)
                            {
                                // The clamp direction follows the step's sign, so the hue stops
                                // exactly on the default hue from either side.
                                if (newHue < DefaultLedColourHue)
                                {
                                    newHue = DefaultLedColourHue;
                                }
                            }
                            else
                            {
                                if (newHue > DefaultLedColourHue)
                                {
                                    newHue = DefaultLedColourHue;
                                }
                            }
                        }
                        
                        // Call function to update colour based on hue
                        if (!_hue.Equals(newHue))
                        {
                            _hue = newHue;
                            UpdateLedColour();
                        }
                    }
                }
                else
                {
                    ResetNeedle();
                }
            }
        }

        /// <summary>
        /// Builds four bevel triangles a fixed 4 units wide at the canvas edges. The outer case
        /// outline is inset by CaseOuterWidth on every side.
        /// </summary>
        void UpdateCase()
        {
            var caseCanvasActualWidth = CaseCanvas.ActualWidth;
            var caseCanvasActualHeight = CaseCanvas.ActualHeight;

            EntireRect.StartPoint = new Point(0, 0);
            TopLeftTri1.Point = new Point(4, 4);
            TopLeftTri2.Point = new Point(4, caseCanvasActualHeight - 4);
            TopLeftTri3.Point = new Point(0, caseCanvasActualHeight);
            TopRightTri1.StartPoint = new Point(caseCanvasActualWidth, 0);
            TopRightTri2.Point = new Point(caseCanvasActualWidth - 4, 4);
            TopRightTri3.Point = new Point(4, 4);
            TopRightTri4.Point = new Point(0, 0);
            BottomRightTri1.StartPoint = new Point(caseCanvasActualWidth, caseCanvasActualHeight);
            BottomRightTri2.Point = new Point(caseCanvasActualWidth - 4, caseCanvasActualHeight - 4);
            BottomRightTri3.Point = new Point(caseCanvasActualWidth - 4, 4);
            BottomRightTri4.Point = new Point(caseCanvasActualWidth, 0);
            BottomLeftTri1.StartPoint = new Point(0, caseCanvasActualHeight);
            BottomLeftTri2.Point = new Point(4, caseCanvasActualHeight - 4);
            BottomLeftTri3.Point = new Point(caseCanvasActualWidth - 4, caseCanvasActualHeight - 4);
            BottomLeftTri4.Point = new Point(caseCanvasActualWidth, caseCanvasActualHeight);

            CaseOuter.StrokeThickness = CaseInnerWidth;
            CaseOuter.Margin = new Thickness(CaseOuterWidth);
            CaseOuter.Width = caseCanvasActualWidth - 2 * CaseOuterWidth;
            CaseOuter.Height = caseCanvasActualHeight - 2 * CaseOuterWidth;
        }

        /// <summary>
        /// Two line paths inset 4 units from the edges. The second ends 12% of the way down the
        /// inner height.
        /// </summary>
        private void UpdateDisabledGlass()
        {
            var disabledCanvasActualWidth = DisabledGlassCanvas.ActualWidth;
            var disabledCanvasActualHeight = DisabledGlassCanvas.ActualHeight;

            DisabledBackLine1Start.StartPoint = new Point(4, disabledCanvasActualHeight - 4);
            DisabledBackLine1Control.Point = new Point(4, 4);
            DisabledBackLine1End.Point = new Point(disabledCanvasActualWidth - 4, 4);
            DisabledBackLine2.Point = new Point(disabledCanvasActualWidth - 4, 4 + 0.12 * (disabledCanvasActualHeight - 8));
        }

        /// <summary>
        /// Converts hue (degrees), saturation and value to a colour, with the value scaled to 0–255
        /// before the chroma is taken. Example: hue 120, s 0.5, v 0.9 gives value 229.5, chroma
        /// 114.75 and m 114.75, so RGB is (115, 230, 115) after Convert.ToByte rounding. Hues above
        /// 360 fall through to grey at m. Convert.ToByte throws if a component leaves the range
        /// 0–255.
        /// </summary>
        static Color GetLEDColour(double a, double hue, double saturation, double luminance)
        {
            // Convert floating range variables to bytes/ints
            byte alpha = Convert.ToByte(a * 255);
            double huePrime = hue / 60;
            luminance = luminance * 255;

            double chroma = saturation * luminance;
            // The sector position within each 60° pair sets the middle component. It equals the
            // chroma at odd boundaries and zero at even ones.
            double secondLargestComponent = chroma * (1 - Math.Abs((huePrime % 2.0) - 1));
            double m = luminance - chroma;

            double r_prime, g_prime, b_prime;

            // The boundaries are inclusive. Adjacent sectors give the same colour at an exact
            // boundary, so the choice does not matter there.
            if (huePrime <= 1)
            {
                r_prime = chroma;
                g_prime = secondLargestComponent;
                b_prime = 0;
            }
            else if (huePrime <= 2)
            {
                r_prime = secondLargestComponent;
                g_prime = chroma;
                b_prime = 0;
            }
            else if (huePrime <= 3)
            {
                r_prime = 0;
                g_prime = chroma;
                b_prime = secondLargestComponent;
            }
            else if (huePrime <= 4)
            {
                r_prime = 0;
                g_prime = secondLargestComponent;
                b_prime = chroma;
            }
            else if (huePrime <= 5)
            {
                r_prime = secondLargestComponent;
                g_prime = 0;
                b_prime = chroma;
            }
            else if (huePrime <= 6)
            {
                r_prime = chroma;
                g_prime = 0;
                b_prime = secondLargestComponent;
            }
            else
            {
                r_prime = g_prime = b_prime = 0;
            }

            r_prime += m;
            g_prime += m;
            b_prime += m;

            return Color.FromArgb(alpha, Convert.ToByte(r_prime), Convert.ToByte(g_prime), Convert.ToByte(b_prime));
        }

        void UpdateLedColour()
        {
            // Five gradient stops take the current hue at fixed saturation and value. The two
            // stops with alpha 0 fade to transparent in the same hue.
            BackRectGradientStop1.Color = GetLEDColour(1, _hue, 0.5, 0.9);
            BackRectGradientStop2.Color = GetLEDColour(1, _hue, 0.75, 0.050);
            ControlGradientStop.Color = GetLEDColour(0, _hue, 1, 0.13);
            OverlayGradientStop1.Color = GetLEDColour(1, _hue, 0.57, 0.64);
            OverlayGradientStop2.Color = GetLEDColour(0, _hue, 1, 0.15);

            if (RangeFillBrush == null)
            {
                RangeFillBrush = new SolidColorBrush();
            }

            // Half alpha (127.5 rounds to 128), so the range fill tints whatever lies behind it.
            RangeFillBrush.Color = GetLEDColour(0.5, _hue, 0.5, 0.5);
        }

        void UpdateBackgroundColours()
        {
            Center.Center = new Point(0.5, 0);

            // The overlay mode moves the gradient origin above the top edge and widens the ellipse
            // horizontally.
            Center.GradientOrigin = UseWindowOverlay ? new Point(0.5, -0.45) : new Point(0.5, 0);
            Center.RadiusX = UseWindowOverlay ? 0.71 : 0.51;
            Center.RadiusY = UseWindowOverlay ? 0.41 : 0.51;
        }
    }
}
