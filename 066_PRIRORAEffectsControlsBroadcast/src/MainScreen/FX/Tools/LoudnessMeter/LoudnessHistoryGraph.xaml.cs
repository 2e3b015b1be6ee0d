/*
 * Draws a loudness history buffer as one filled path figure: each sample inside the MinDisplayMs
 * to MaxDisplayMs window becomes a point, with its time mapped to x and its level, offset by
 * AbsoluteTarget, mapped to y through the meter scale. The outline is rebuilt on every render,
 * when Buffer, AbsoluteTarget or ScaleType change, and on each tick of one timer shared by all
 * instances. Each instance attaches to that timer when it loads or becomes visible and detaches
 * when it unloads or is hidden. UpdateReference separately sets two grid row heights so that their
 * boundary sits at the meter's 0 reference level.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using PRIRORA.Effects.ViewModels.Tools.LoudnessMeter;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools.LoudnessMeter
{
    /// <summary>
    /// Interaction logic for LoudnessHistoryGraph.xaml
    /// </summary>
    public partial class LoudnessHistoryGraph : UserControl
    {
        /// <summary>
        /// One timer for every instance, created already enabled at the view model's meter update
        /// interval with Send priority; instances only add or remove their Refresh handler on its
        /// Tick.
        /// </summary>
        private static readonly DispatcherTimer s_refreshTimer;

        static LoudnessHistoryGraph()
        {
            s_refreshTimer = new DispatcherTimer(DispatcherPriority.Send)
            {
                Interval = TimeSpan.FromMilliseconds(LoudnessMeterHistoryBuffersViewModel.MeterUpdateMs),
                IsEnabled = true
            };
        }

        public LoudnessHistoryGraph()
        {
            InitializeComponent();
        }

        #region Dependency Properties

        public static readonly DependencyProperty PathStyleProperty = DependencyProperty.Register(
            "PathStyle",
            typeof(Style),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// The brush to use to draw the metering graph when the input is above the target value.
        /// </summary>
        public static readonly DependencyProperty OverTargetBrushProperty = DependencyProperty.Register(
            "OverTargetBrush",
            typeof(Brush),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(Brushes.Transparent)
        );

        /// <summary>
        /// The brush to use to draw the metering graph when the input is below the target value.
        /// </summary>
        public static readonly DependencyProperty UnderTargetBrushProperty = DependencyProperty.Register(
            "UnderTargetBrush",
            typeof(Brush),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(Brushes.Transparent)
        );

        /// <summary>
        /// The minimum time duration in milliseconds that should be displayed in this graph.
        /// </summary>
        public static readonly DependencyProperty MinDisplayMsProperty = DependencyProperty.Register(
            "MinDisplayMs",
            typeof(double),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(0.0)
        );

        /// <summary>
        /// The maximum time duration in milliseconds that should be drawn in this graph.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayMsProperty = DependencyProperty.Register(
            "MaxDisplayMs",
            typeof(double),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(1000.0)
        );

        /// <summary>
        /// The emulated metering mode to use for the graph.
        /// </summary>
        public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
            "ScaleType",
            typeof(MeterDisplayType),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(
                MeterDisplayType.VU_20_A,
                (d, e) =>
                {
                    ((LoudnessHistoryGraph) d).OnScaleTypeChanged();
                }
            )
        );

        /// <summary>
        /// The history time series buffer to display on the graph.
        /// </summary>
        public static readonly DependencyProperty BufferProperty = DependencyProperty.Register(
            "Buffer",
            typeof(LoudnessMeterHistoryBuffer),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(
                null,
                (d, e) =>
                {
                    ((LoudnessHistoryGraph) d).OnBufferChanged();
                }
            )
        );

        /// <summary>
        /// The time-normalized output gain for this graph, i.e. targeted loudness output values will be shown as
        /// zero in the graph with this target.
        /// </summary>
        public static readonly DependencyProperty AbsoluteTargetProperty = DependencyProperty.Register(
            "AbsoluteTarget",
            typeof(double),
            typeof(LoudnessHistoryGraph),
            new PropertyMetadata(
                0.0,
                (d, e) =>
                {
                    ((LoudnessHistoryGraph) d).OnAbsoluteTargetChanged();
                }
            )
        );

        #endregion

        public Style PathStyle
        {
            get { return (Style)GetValue(PathStyleProperty); }
            set { SetValue(PathStyleProperty, value); }
        }

        public Brush OverTargetBrush
        {
            get { return (Brush)GetValue(OverTargetBrushProperty); }
            set { SetValue(OverTargetBrushProperty, value); }
        }

        public Brush UnderTargetBrush
        {
            get { return (Brush)GetValue(UnderTargetBrushProperty); }
            set { SetValue(UnderTargetBrushProperty, value); }
        }

        public double MinDisplayMs
        {
            get { return (double)GetValue(MinDisplayMsProperty); }
            set { SetValue(MinDisplayMsProperty, value); }
        }

        public double MaxDisplayMs
        {
            get { return (double)GetValue(MaxDisplayMsProperty); }
            set { SetValue(MaxDisplayMsProperty, value); }
        }


        public MeterDisplayType ScaleType
        {
            get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
        }

        public LoudnessMeterHistoryBuffer Buffer
        {
            get { return (LoudnessMeterHistoryBuffer)GetValue(BufferProperty); }
            set { SetValue(BufferProperty, value); }
        }

        public double AbsoluteTarget
        {
            get { return (double)GetValue(AbsoluteTargetProperty); }
            set { SetValue(AbsoluteTargetProperty, value); }
        }

        /// <summary>
        /// Both updates read ActualWidth and ActualHeight, so running them on every render picks up
        /// the size the control was last laid out at.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            UpdateReference();
            UpdateGraph();
        }

        /// <summary>
        /// Distance in pixels that the outline's corner and edge points reach past the control's
        /// bounds; it is also added to the lower row height in UpdateReference.
        /// </summary>
        private static readonly double ExtendPlotPixels = 8;

        private void OnBufferChanged()
        {
            UpdateGraph();
        }

        private void OnAbsoluteTargetChanged()
        {
            UpdateGraph();
        }

        /// <summary>
        /// The scale type affects both where each sample lands vertically and where the reference
        /// level falls, so both the outline and the row split are recomputed.
        /// </summary>
        private void OnScaleTypeChanged()
        {
            UpdateGraph();
            UpdateReference();
        }

        private void UpdateReference()
        {
            // For example, ActualHeight 200 with a 0.75 fill at the reference level gives height
            // 150, so the upper row gets 50 and the lower row gets 158.
            double height = Math.Floor(ActualHeight * MeterTableScale.GetMeterFill(0/*refLevel*/, ScaleType));
            _logRowDef.Height = new GridLength(ActualHeight - height);
            _linRowDef.Height = new GridLength(height + ExtendPlotPixels);
        }

        private void Refresh(object sender, EventArgs e)
        {
            UpdateGraph();
        }

        /// <summary>
        /// MinDisplayMs maps to the right edge and MaxDisplayMs to the left edge; with Min 0, Max
        /// 1000 and width 400, a time of 250 ms gives 400 * (1 - 0.25) = 300.
        /// </summary>
        private double TimeToX(TimeSpan time)
        {
            double totalMs = MaxDisplayMs - MinDisplayMs;
            return ActualWidth * (1 - ((time.TotalMilliseconds - MinDisplayMs) / totalMs));
        }

        /// <summary>
        /// Subtracting the target first makes a level equal to AbsoluteTarget plot where 0 would on
        /// the scale; fills at or below 0 are pushed 4 px below the bottom and fills at or above 1
        /// are pushed 4 px above the top, so clipped samples sit just outside the control. For
        /// example, height 200 and fill 0.25 give y = 150.
        /// </summary>
        private double LevelToY(double dBFS)
        {
            dBFS -= AbsoluteTarget;
            double val = MeterTableScale.GetMeterFill(dBFS, ScaleType);
            if (val <= 0)
            {
                return ActualHeight + 4;
            }
            return val >= 1d ? -4 : ActualHeight * (1 - val);
        }

        /// <summary>
        /// Every segment is created with stroking turned on.
        /// </summary>
        private LineSegment CreateSegment(Point point)
        {
            return new LineSegment(point, true);
        }

        private LineSegment CreateSegment(LoudnessMeterHistoryValue value)
        {
            return CreateSegment(new Point(
                TimeToX(value.Time),
                LevelToY(value.Value)
            ));
        }

        /// <summary>
        /// While hidden the method returns before clearing, so the previous outline stays as it
        /// was. The segments are cleared before the null check, so a null Buffer leaves an empty
        /// figure; the start point is only moved when there is at least one sample in range.
        /// </summary>
        private void UpdateGraph()
        {
            if (!IsVisible)
                return;

            var orderedVals = Buffer?.OrderedValues;
            _linearPath.Segments.Clear();
            if (orderedVals == null)
                return;

            // Filtering keeps the buffer's own order, so first and last are the first and last
            // in-range samples in that order.
            var plotPoints = orderedVals.Where(IsInDisplayRange).ToArray();
            if (plotPoints.Length == 0)
                return;

            var first = plotPoints[0];
            var last = plotPoints[plotPoints.Length - 1];

            // The figure starts beyond the bottom-right corner so the fill's edge there lies
            // outside the control.
            _linearPath.StartPoint = new Point(ActualWidth + ExtendPlotPixels, ActualHeight + ExtendPlotPixels);
            double x = TimeToX(first.Time);
            // If the first sample is within 2 px of the right edge, for example x 399 at width
            // 400, the outline rises beyond the right edge to that sample's level so the fill
            // reaches the edge; otherwise it drops to just below the bottom at the sample's x, so
            // the filled area starts there.
            _linearPath.Segments.Add(
                x >= ActualWidth - 2
                    ? CreateSegment(new Point(ActualWidth + ExtendPlotPixels, LevelToY(first.Value)))
                    : CreateSegment(new Point(x, ActualHeight + ExtendPlotPixels * 0.5))
            );

            foreach (var val in plotPoints)
            {
                _linearPath.Segments.Add(CreateSegment(val));
            }

            // This is the mirror case at the left edge: a last sample at x 2 or less extends the
            // fill out past the left edge at its level, otherwise the outline drops below the
            // bottom at that x.
            x = TimeToX(last.Time);
            _linearPath.Segments.Add(
                x <= 2
                    ? CreateSegment(new Point(-ExtendPlotPixels, LevelToY(last.Value)))
                    : CreateSegment(new Point(x, ActualHeight + ExtendPlotPixels * 0.5))
            );

            // The outline ends beyond the bottom-left corner, so its lower edge spans the full
            // width below the visible area.
            _linearPath.Segments.Add(CreateSegment(new Point(-ExtendPlotPixels, ActualHeight + ExtendPlotPixels)));
        }

        /// <summary>
        /// Both bounds are inclusive, matching the range TimeToX maps onto the control's width.
        /// </summary>
        private bool IsInDisplayRange(LoudnessMeterHistoryValue value)
        {
            return (value.Time.TotalMilliseconds >= MinDisplayMs &&
                    value.Time.TotalMilliseconds <= MaxDisplayMs);
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when Loaded is raised
        /// more than once for the same control.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdateGraph();
            if (s_refreshTimer != null)
            {
                s_refreshTimer.Tick -= Refresh;
                s_refreshTimer.Tick += Refresh;
            }
        }

        /// <summary>
        /// The static timer's Tick holds a reference to every attached handler, so detaching here
        /// stops refreshes for this control and keeps the shared timer from holding the unloaded
        /// instance.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (s_refreshTimer != null)
                s_refreshTimer.Tick -= Refresh;
        }

        /// <summary>
        /// The handler is always detached first and reattached only when visible, so hidden graphs
        /// skip per-tick redraws and repeated visibility changes never attach it twice; the redraw
        /// shows current data as soon as the graph appears.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (s_refreshTimer == null)
                return;

            s_refreshTimer.Tick -= Refresh;
            if (IsVisible)
            {
                UpdateGraph();
                s_refreshTimer.Tick += Refresh;
            }
        }
    }
}
