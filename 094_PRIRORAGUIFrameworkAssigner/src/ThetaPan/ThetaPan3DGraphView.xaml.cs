/*
 * Draws a cylinder seen slightly from above, using an oblique projection that lifts each 3D point
 * on screen by a quarter of its depth. The drawing is a rim outline, two wedges for the start/end
 * angle range, a band filled between a bottom and a top height, an arrow at the pan angle and a
 * vertical line at that angle on the rim. UpdateBindings binds the dependency properties to the
 * view model, and each property's change callback redraws only the parts it affects. RedrawAll
 * reads the control size, records the angles in the _last fields and recomputes PanBottomY and
 * PanTopY. The partial handlers compare against these stored values and skip any change of one
 * degree or one pixel or less. Several figures are built at Y 0 and moved vertically through
 * element margins, so a height change needs new margins plus a rebuild of only the side fill and
 * the angle line.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

using PRIRORA.GUIUtils;
using PRIRORA.UIFramework.Assigner.ThetaPan;

namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    public partial class ThetaPan3DGraphView : UserControl
    {
        const double DegToRad = Math.PI / 180;
        /// <summary>
        /// Control height in pixels, taken from arcView in RedrawAll; the heights in
        /// GetAndUpdateControlBarHeights are fractions of this.
        /// </summary>
        private double height;
        /// <summary>
        /// Arrow tip radius: two pixels inside ArcViewRadius, so the tip stays within the rim.
        /// </summary>
        private double ArcViewOuterRadius;
        /// <summary>
        /// Half the width of arcView; it is both the rim radius and the X of the cylinder axis, so
        /// the rim spans X 0 to 2 * ArcViewRadius.
        /// </summary>
        private double ArcViewRadius;
        /// <summary>
        /// Screen Y of the band's top edge, with 0 at the top of the control; only
        /// GetAndUpdateControlBarHeights sets it, and it is clamped to at least 0.
        /// </summary>
        private double PanTopY;
        private double PanBottomY;
        /// <summary>
        /// A height change of one pixel or less does not count as a change, so small jitter causes
        /// no redraw.
        /// </summary>
        const double PanBottomTopYThresh = 1;
        /// <summary>
        /// Angles last drawn; the change handlers compare against these and update them only when
        /// they redraw, so many small steps still trigger a redraw once their sum passes the
        /// threshold.
        /// </summary>
        private double _lastPanAngleDegs;
        private double _lastPanStartAngleDegs;
        private double _lastPanEndAngleDegs;
        /// <summary>
        /// Length of each arrow barb, 15% of the rim radius.
        /// </summary>
        private double ArcViewArrowSepRadius;
        /// <summary>
        /// Change threshold for angles in degrees; also the tolerance for treating an arc span as a
        /// full 360.
        /// </summary>
        const double PanAngleDegsThresh = 1;
        /// <summary>
        /// Half-angle of the arrow head in radians; each barb is rotated this far either side of
        /// the line pointing back from the tip.
        /// </summary>
        const double ArrowPointAngleRads = 0.4363323129985824;

        /// <summary>
        /// Calls UpdateBindings straight away, so a view model already in DataContext is bound and
        /// drawn without waiting for a DataContext change.
        /// </summary>
        public ThetaPan3DGraphView()
        {
            InitializeComponent();
            UpdateBindings();
        }

        #region Dependency Properties

        /// <summary>
        /// The four height and validity properties share OnProvisionalChanged, which redraws only
        /// if the computed bottom or top Y has moved by more than a pixel.
        /// </summary>
        public static readonly DependencyProperty PanHeightPercentProperty = DependencyProperty.Register("PanHeightPercent", typeof(double), typeof(ThetaPan3DGraphView), new PropertyMetadata(0.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnProvisionalChanged()));

        public static readonly DependencyProperty PanHeightIsValidProperty = DependencyProperty.Register("PanHeightIsValid", typeof(bool), typeof(ThetaPan3DGraphView), new PropertyMetadata(false, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnProvisionalChanged()));

        public static readonly DependencyProperty PanBottomTopProperty = DependencyProperty.Register("PanBottomTop", typeof(double), typeof(ThetaPan3DGraphView), new PropertyMetadata(0.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnProvisionalChanged()));

        public static readonly DependencyProperty PanBottomTopIsValidProperty = DependencyProperty.Register("PanBottomTopIsValid", typeof(bool), typeof(ThetaPan3DGraphView), new PropertyMetadata(false, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnProvisionalChanged()));

        public static readonly DependencyProperty PanAngleProperty = DependencyProperty.Register("PanAngle", typeof(double), typeof(ThetaPan3DGraphView), new PropertyMetadata(0.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanAngleChanged()));

        /// <summary>
        /// Nullable because the bound arc angles may be null; readers use GetValueOrDefault, so
        /// null is drawn as 0 degrees.
        /// </summary>
        public static readonly DependencyProperty PanStartAngleProperty = DependencyProperty.Register("PanStartAngle", typeof(double?), typeof(ThetaPan3DGraphView), new PropertyMetadata(0.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanStartAngleChanged()));

        public static readonly DependencyProperty PanEndAngleProperty = DependencyProperty.Register("PanEndAngle", typeof(double?), typeof(ThetaPan3DGraphView), new PropertyMetadata(0.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnEndAngleChanged()));

        public double PanHeightPercent
        {
            get => (double)GetValue(PanHeightPercentProperty);
            set => SetValue(PanHeightPercentProperty, value);
        }

        public bool PanHeightIsValid
        {
            get => (bool)GetValue(PanHeightIsValidProperty);
            set => SetValue(PanHeightIsValidProperty, value);
        }

        public double PanBottomTop
        {
            get => (double)GetValue(PanBottomTopProperty);
            set => SetValue(PanBottomTopProperty, value);
        }

        public bool PanBottomTopIsValid
        {
            get => (bool)GetValue(PanBottomTopIsValidProperty);
            set => SetValue(PanBottomTopIsValidProperty, value);
        }

        public double PanAngle
        {
            get => (double)GetValue(PanAngleProperty);
            set => SetValue(PanAngleProperty, value);
        }

        public double? PanStartAngle
        {
            get => (double?)GetValue(PanStartAngleProperty);
            set => SetValue(PanStartAngleProperty, value);
        }

        public double? PanEndAngle
        {
            get => (double?)GetValue(PanEndAngleProperty);
            set => SetValue(PanEndAngleProperty, value);
        }
        /// <summary>
        /// Base colour for the side drawing; OnPanBrushChanged derives three frozen brushes from it
        /// and never draws with this instance itself.
        /// </summary>
        public static readonly DependencyProperty PanBrushProperty = DependencyProperty.Register("PanBrush", typeof(SolidColorBrush), typeof(ThetaPan3DGraphView), new PropertyMetadata(Brushes.White, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanBrushChanged()));

        public static readonly DependencyProperty PanSegmentBrushProperty = DependencyProperty.Register("PanSegmentBrush", typeof(SolidColorBrush), typeof(ThetaPan3DGraphView), new PropertyMetadata(Brushes.Green, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanSegmentBrushChanged()));

        /// <summary>
        /// The inverted and normal segment brushes and SoundfieldIsInverted all call
        /// OnPanSegmentBrushChanged, so changing any of them refreshes the segment fill.
        /// </summary>
        public static readonly DependencyProperty InvertedPanSegmentBrushProperty = DependencyProperty.Register("InvertedPanSegmentBrush", typeof(SolidColorBrush), typeof(ThetaPan3DGraphView), new PropertyMetadata(Brushes.Red, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanSegmentBrushChanged()));

        public static readonly DependencyProperty SoundfieldIsInvertedProperty = DependencyProperty.Register("SoundfieldIsInverted", typeof(bool), typeof(ThetaPan3DGraphView), new PropertyMetadata(false, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnPanSegmentBrushChanged()));

        /// <summary>
        /// Step in degrees between points on every ellipse; a change rebuilds everything through
        /// OnSizeChanged. The drawing loops only end if this is positive.
        /// </summary>
        public static readonly DependencyProperty CircleResolutionDegProperty = DependencyProperty.Register("CircleResolutionDeg", typeof(double), typeof(ThetaPan3DGraphView), new PropertyMetadata(4.0, (DependencyObject d, DependencyPropertyChangedEventArgs e) => ((ThetaPan3DGraphView)d).OnSizeChanged(null, default)));

        public SolidColorBrush PanBrush
        {
            get => (SolidColorBrush)GetValue(PanBrushProperty);
            set => SetValue(PanBrushProperty, value);
        }

        public SolidColorBrush PanSegmentBrush
        {
            get => (SolidColorBrush)GetValue(PanSegmentBrushProperty);
            set => SetValue(PanSegmentBrushProperty, value);
        }

        public SolidColorBrush InvertedPanSegmentBrush
        {
            get => (SolidColorBrush)GetValue(InvertedPanSegmentBrushProperty);
            set => SetValue(InvertedPanSegmentBrushProperty, value);
        }

        public bool SoundfieldIsInverted
        {
            get => (bool)GetValue(SoundfieldIsInvertedProperty);
            set => SetValue(SoundfieldIsInvertedProperty, value);
        }

        public double CircleResolutionDeg
        {
            get => (double)GetValue(CircleResolutionDegProperty);
            set => SetValue(CircleResolutionDegProperty, value);
        }

        #endregion

        /// <summary>
        /// Null when DataContext is anything other than this view model type.
        /// </summary>
        private ThetaPan3DGraphViewModel GraphVm => DataContext as ThetaPan3DGraphViewModel;

        #region Events

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateBindings();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RedrawAll();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RedrawAll();
        }

        #endregion

        /// <summary>
        /// If DataContext is not the expected view model, nothing is rebound and the existing
        /// bindings and drawing stay as they were.
        /// </summary>
        private void UpdateBindings()
        {
            var vm = GraphVm;

            if (vm != null)
            {
                //re-bind
                this.SetBinding(PanHeightPercentProperty, new Binding() { Source = vm, Path = new PropertyPath("PanHeight.Value.InputValue") });
                // Validity comes from the OutputValid flags through BoolValidityConverter; when a
                // flag is false, GetAndUpdateControlBarHeights ignores the matching value.
                this.SetBinding(PanHeightIsValidProperty, new Binding() { Source = vm, Path = new PropertyPath("PanHeight.OutputValid"), Converter = BoolValidityConverter.Instance });
                this.SetBinding(PanBottomTopProperty, new Binding() { Source = vm, Path = new PropertyPath("PanBottomTop.Value.InputValue") });
                this.SetBinding(PanBottomTopIsValidProperty, new Binding() { Source = vm, Path = new PropertyPath("PanBottomTop.OutputValid"), Converter = BoolValidityConverter.Instance });
                this.SetBinding(PanAngleProperty, new Binding() { Source = vm, Path = new PropertyPath("PanAngle.Value.InputValue") });
                this.SetBinding(PanStartAngleProperty, new Binding() { Source = vm, Path = new PropertyPath("SourceArc.StartAngle") });
                this.SetBinding(PanEndAngleProperty, new Binding() { Source = vm, Path = new PropertyPath("SourceArc.EndAngle") });
                // PanSegmentBrush and InvertedPanSegmentBrush are not bound here; they keep their
                // defaults unless set elsewhere.
                this.SetBinding(PanBrushProperty, new Binding() { Source = vm, Path = new PropertyPath("PanHeight.MainColour"), Converter = LedColourToFillBrushConverter.Instance, ConverterParameter = "Solid" });
                this.SetBinding(SoundfieldIsInvertedProperty, new Binding { Source = vm, Path = new PropertyPath("SourceArc.SoundfieldIsInverted") });

                // Bindings push their values before this call, and their callbacks may draw in
                // part; RedrawAll then redraws every part once from the new values.
                RedrawAll();
            }
        }

        private void OnPanBrushChanged()
        {
            var brush = PanBrush.Clone();
            // Forces alpha to 255 and sets opacity to 0.8, so the source colour's own alpha never
            // changes the result.
            brush.Color = new Color() { A = 255, R = brush.Color.R, G = brush.Color.G, B = brush.Color.B };
            brush.Opacity = 0.8;
            brush.Freeze();
            var sideBrush = PanBrush.Clone();
            // Side shade is 80% of each RGB channel; for example R 200 becomes 160.
            sideBrush.Color = new Color() { A = 255, R = (byte)(sideBrush.Color.R * 0.8), G = (byte)(sideBrush.Color.G * 0.8), B = (byte)(sideBrush.Color.B * 0.8) };
            sideBrush.Freeze();
            var startEndBrush = PanBrush.Clone();
            // Built from sideBrush rather than PanBrush, so the channels end up at 60% of the
            // original: R 200 gives 160 and then 120.
            startEndBrush.Color = new Color() { A = 255, R = (byte)(sideBrush.Color.R * 0.75), G = (byte)(sideBrush.Color.G * 0.75), B = (byte)(sideBrush.Color.B * 0.75) };
            startEndBrush.Freeze();
            arcFillPath.Fill = brush;
            arcSideFillPath.Fill = sideBrush;
            arcBottomFillPath.Fill = startEndBrush;
        }

        private void OnPanSegmentBrushChanged()
        {
            // SoundfieldIsInverted picks which brush is copied; the copy is made opaque and then
            // shown at 0.8 opacity.
            var brush = (SoundfieldIsInverted ? InvertedPanSegmentBrush : PanSegmentBrush).Clone();
            brush.Color = new Color() { A = 255, R = brush.Color.R, G = brush.Color.G, B = brush.Color.B };
            brush.Opacity = 0.8;
            brush.Freeze();
            arcSegmentFillPath.Fill = brush;
        }

        /// <summary>
        /// Oblique projection: X is kept and depth Z raises the point by a quarter of Z, so the far
        /// side of a ring (positive Z) is drawn higher. For example (100, 50, 100) maps to (100,
        /// 25).
        /// </summary>
        private Point To2D(Point3D opPos)
        {
            return new Point(opPos.X, opPos.Y - 0.25 * opPos.Z);
        }

        /// <summary>
        /// Angle 0 points along +Z and 90 along +X; the centre is always (ArcViewRadius, y, 0),
        /// even with a custom radius. With ArcViewRadius 100, angle 90 at y 50 gives (200, 50, 0).
        /// </summary>
        private Point3D To3D(double angleDeg, double y, double? radius = null)
        {
            if (radius == null) radius = ArcViewRadius;
            var angle = angleDeg * DegToRad;
            return new Point3D(ArcViewRadius + radius.Value * Math.Sin(angle), y, radius.Value * Math.Cos(angle));
        }

        private Point To2D(double angleDeg, double plateHeight, double? radius = null)
        {
            return To2D(To3D(angleDeg, plateHeight, radius));
        }

        /// <summary>
        /// Fills the figure with a closed ellipse at the given screen height.
        /// </summary>
        private void BuildOuterArc(PathFigure pathFigure, double plateHeight, double? radius = null)
        {
            pathFigure.Segments.Clear();
            double angle = 0;
            pathFigure.StartPoint = To2D(angle, plateHeight, radius);
            // Runs from 0 up to and including 360, so with a step of 4 the last point lands on 360
            // and closes the ring. A step that does not divide 360 stops short of the start point.
            while (angle <= 360)
            {
                pathFigure.Segments.Add(new LineSegment(To2D(angle, plateHeight, radius), isStroked: true));
                angle += CircleResolutionDeg;
            }
        }

        /// <summary>
        /// Makes a pie wedge: the rim from start to end, a line into the centre, then a line back
        /// to the start. isStroked applies only to those two radius lines.
        /// </summary>
        private void BuildArc(PathFigure pathFigure, double angleStartDeg, double angleEndDeg, double plateHeight, bool isStroked = true, double? radius = null)
        {
            pathFigure.Segments.Clear();
            // Handles a range that crosses 0. For example start 300 and end 30 becomes 300 to 390,
            // so the wedge goes clockwise through 0 and not the long way round.
            if (angleEndDeg < angleStartDeg) angleEndDeg += 360;
            double angle = angleStartDeg;
            pathFigure.StartPoint = To2D(angle, plateHeight, radius);
            while (angle < angleEndDeg)
            {
                pathFigure.Segments.Add(new LineSegment(To2D(angle, plateHeight, radius), isStroked: true));
                angle += CircleResolutionDeg;
            }
            // Adds the exact end angle, because the stepped loop stops on the last step below it.
            pathFigure.Segments.Add(new LineSegment(To2D(angleEndDeg, plateHeight, radius), isStroked: true));
            AddPoint(pathFigure.Segments, To2D(new Point3D((ArcViewRadius), plateHeight, 0)), isStroked);
            AddPoint(pathFigure.Segments, pathFigure.StartPoint, isStroked);
        }

        /// <summary>
        /// A single straight line between two projected 3D points.
        /// </summary>
        private void BuildPath(PathFigure pathFigure, Point3D start, Point3D end)
        {
            pathFigure.Segments.Clear();
            pathFigure.StartPoint = To2D(start);
            AddPoint(pathFigure.Segments, end);
        }

        private void AddPoint(PathSegmentCollection segments, Point point, bool isStroked = true)
        {
            segments.Add(new LineSegment(point, isStroked));
        }

        private void AddPoint(PathSegmentCollection segments, Point3D point, bool isStroked = true)
        {
            segments.Add(new LineSegment(To2D(point), isStroked));
        }

        /// <summary>
        /// The order matters: sizes and radii first, then the bar heights, which depend on height,
        /// then drawing. The bar heights are stored even when the control is hidden.
        /// </summary>
        private void RedrawAll()
        {
            height = arcView.ActualHeight;
            ArcViewRadius = arcView.ActualWidth * 0.5;
            // Snapshots the angles so the later change handlers measure their thresholds from what
            // is drawn now.
            _lastPanAngleDegs = PanAngle;
            _lastPanStartAngleDegs = PanStartAngle.GetValueOrDefault();
            _lastPanEndAngleDegs = PanEndAngle.GetValueOrDefault();

            ArcViewOuterRadius = ArcViewRadius - 2;
            ArcViewArrowSepRadius = 0.15 * ArcViewRadius;

            GetAndUpdateControlBarHeights();

            // Hidden controls skip drawing; OnIsVisibleChanged calls this again when the control
            // is shown.
            if (IsVisible)
            {
                RedrawBackgroundArcs();
                RedrawSideBackground();
                RedrawSideFillArc();
                RedrawArrow();
                RedrawPanAngleLine();
            }
        }

        /// <summary>
        /// Rebuilds only what depends on the bottom and top Y: the margins of the Y-0 figures, the
        /// side band and the angle line. The arcs and arrow shapes stay as they are.
        /// </summary>
        private void OnProvisionalChanged()
        {
            // When hidden, the short-circuit skips GetAndUpdateControlBarHeights, so the new
            // heights are picked up by RedrawAll later.
            if (IsVisible && GetAndUpdateControlBarHeights())
            {
                RecalcSideYPositions();
                RedrawSideFillArc();
                RecalcArrowYPositions();
                RedrawPanAngleLine();
            }
        }

        private void OnPanAngleChanged()
        {
            // Changes of one degree or less are ignored and _lastPanAngleDegs stays put, so the
            // arrow moves once the drift from the drawn angle passes one degree.
            if (IsVisible && Math.Abs(PanAngle - _lastPanAngleDegs) > PanAngleDegsThresh)
            {
                _lastPanAngleDegs = PanAngle;
                RedrawArrow();
                RedrawPanAngleLine();
            }
        }

        /// <summary>
        /// Only the wedges use the start and end angles, so only RedrawSideBackground is rerun.
        /// </summary>
        private void OnPanStartAngleChanged()
        {
            var newStartAngle = PanStartAngle.GetValueOrDefault();
            if (IsVisible && Math.Abs(newStartAngle - _lastPanStartAngleDegs) > PanAngleDegsThresh)
            {
                _lastPanStartAngleDegs = newStartAngle;
                RedrawSideBackground();
            }
        }

        private void OnEndAngleChanged()
        {
            var newEndAngle = PanEndAngle.GetValueOrDefault();
            if (IsVisible && Math.Abs(newEndAngle - _lastPanEndAngleDegs) > PanAngleDegsThresh)
            {
                _lastPanEndAngleDegs = newEndAngle;
                RedrawSideBackground();
            }
        }

        /// <summary>
        /// Returns true, and stores the new values, only if either edge moved by more than one
        /// pixel. RedrawAll ignores the result but still relies on the stored values.
        /// </summary>
        private bool GetAndUpdateControlBarHeights()
        {
            // An invalid bottom position falls back to the middle (0.5), and an invalid height
            // falls back to zero thickness.
            var bottomTop = PanBottomTopIsValid ? (PanBottomTop - 0) / (1 - 0) : 0.5;
            var panHeight = PanHeightIsValid ? PanHeightPercent * 0.01 : 0;
            // Fractions are measured from the bottom while screen Y grows downward. For example
            // height 200, bottom 0.25 and height 50% give bottom Y 150 and top Y 150 - 100 = 50.
            var panBottomY = (1.0 - bottomTop) * height;
            var panTopY = panBottomY - panHeight * height;
            // A band taller than the space above the bottom is cut off at the top edge of the
            // control.
            if (panTopY < 0) panTopY = 0;
            if (Math.Abs(panBottomY - PanBottomY) > PanBottomTopYThresh || Math.Abs(panTopY - PanTopY) > PanBottomTopYThresh)
            {
                PanBottomY = panBottomY;
                PanTopY = panTopY;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The outline of the whole cylinder: rim ellipses at the bottom (Y = height) and at the
        /// top (Y 0), joined by vertical lines at X 0 and X 2 * ArcViewRadius. With panLevel 0 the
        /// plate radius equals ArcViewRadius.
        /// </summary>
        private void RedrawBackgroundArcs()
        {
            var panLevel = 0;
            var plateRadius = ArcViewRadius + panLevel;
            BuildOuterArc(BackgroundBottomArc, height, plateRadius);
            BuildOuterArc(BackgroundTopArc, 0, plateRadius);
            BuildPath(BackgroundLeftEdge, new Point3D(-panLevel, 0, 0), new Point3D(-panLevel, height, 0));
            BuildPath(BackgroundRightEdge, new Point3D(2 * ArcViewRadius + panLevel, 0, 0), new Point3D(2 * ArcViewRadius + panLevel, height, 0));
        }

        /// <summary>
        /// Builds the full disc and two complementary wedges at Y 0: start to end, and end back
        /// round to start. RecalcSideYPositions then moves them to their heights.
        /// </summary>
        private void RedrawSideBackground()
        {
            BuildOuterArc(BottomFillArc, 0);

            bool useTopArc = true;
            bool useBottomArc = true;

            bool useTopDiameter = true;

            // The span uses the raw angle values with no wrap, so a span near 360 is only detected
            // when end minus start is about 360, such as 0 to 360.
            var panAngleDeg = _lastPanEndAngleDegs - _lastPanStartAngleDegs;

            double angleStartDeg = _lastPanEndAngleDegs;
            double angleEndDeg = _lastPanStartAngleDegs;

            // An exact zero span drops the top wedge and makes the bottom wedge a full turn (end
            // to start + 360). A span within one degree of 360 instead drops the bottom wedge and
            // draws the top wedge without radius lines, since they would coincide.
            if (panAngleDeg.Equals(0))
            {
                useTopArc = false;
                TopStrokeArc.Segments.Clear();
                angleEndDeg += 360;
            }
            else if (Math.Abs(panAngleDeg - 360) < PanAngleDegsThresh)
            {
                useBottomArc = false;
                BottomStrokeArc.Segments.Clear();
                useTopDiameter = false;
            }

            if (useTopArc)
            {
                BuildArc(TopStrokeArc, _lastPanStartAngleDegs, _lastPanEndAngleDegs, 0, useTopDiameter);
            }
            if (useBottomArc)
            {
                // The complement wedge never strokes its radius lines.
                BuildArc(BottomStrokeArc, angleStartDeg, angleEndDeg, 0, false);
            }

            // The wedges are built at Y 0, so their elements have to be moved to the current
            // heights.
            RecalcSideYPositions();
        }

        /// <summary>
        /// arcBottomFillPath goes to the bottom edge, and the fill and segment paths go to the top
        /// edge, by offsetting their top margins.
        /// </summary>
        private void RecalcSideYPositions()
        {
            arcBottomFillPath.Margin = new Thickness(0, PanBottomY, 0, 0);
            arcSegmentFillPath.Margin = arcFillPath.Margin = new Thickness(0, PanTopY, 0, 0);
        }

        /// <summary>
        /// The band between the two heights: up the left side, across the Z ≥ 0 half of the top
        /// ellipse, down the right side, then back across the same half of the bottom ellipse.
        /// Unlike the Y-0 figures, it uses the real Y values, so it is rebuilt on every height
        /// change.
        /// </summary>
        private void RedrawSideFillArc()
        {
            //arc side fill path
            ArcSideFill.Segments.Clear();
            ArcSideFill.StartPoint = To2D(new Point3D(0, PanBottomY, 0));
            AddPoint(ArcSideFill.Segments, new Point3D(0, PanTopY, 0));
            // From -90 to 90 the cosine is never negative, so these points lie on the far half
            // that the projection draws above the centre line. Only the vertical sides are
            // stroked.
            double angle = -90;
            while (angle <= 90)
            {
                AddPoint(ArcSideFill.Segments, To3D(angle, PanTopY), isStroked: false);
                angle += CircleResolutionDeg;
            }
            // The right edge at X 2 * ArcViewRadius, which is angle 90 with Z 0.
            AddPoint(ArcSideFill.Segments, new Point3D(2 * ArcViewRadius, PanBottomY, 0));
            angle = 90;
            while (angle >= -90)
            {
                AddPoint(ArcSideFill.Segments, To3D(angle, PanBottomY), isStroked: false);
                angle -= CircleResolutionDeg;
            }
        }

        /// <summary>
        /// Two identical triangle heads on a shaft from the centre to the outer radius, both at Y
        /// 0; RecalcArrowYPositions moves one element to the top edge and the other to the bottom
        /// edge.
        /// </summary>
        private void RedrawArrow()
        {
            double angleRads = _lastPanAngleDegs * DegToRad;
            StartEndBorders.Segments.Clear();
            StartEndBorders.StartPoint = To2D(new Point3D(ArcViewRadius, 0, 0));
            var arrowTip = To3D(_lastPanAngleDegs, 0, ArcViewOuterRadius);
            // The barb is the backward direction from the tip turned by -ArrowPointAngleRads. At
            // pan angle 0 it is tip + sep * (sin a, 0, -cos a), and the next barb mirrors it.
            var arrowPoint1 = new Point3D(arrowTip.X + ArcViewArrowSepRadius * Math.Sin(ArrowPointAngleRads - angleRads), arrowTip.Y, arrowTip.Z - ArcViewArrowSepRadius * Math.Cos((ArrowPointAngleRads - angleRads)));
            // Written with cosines of the complement, this equals tip + sep * (-sin(a + angle), 0,
            // -cos(a + angle)), the backward direction turned by +ArrowPointAngleRads.
            var arrowPoint2 = new Point3D(arrowTip.X - ArcViewArrowSepRadius * Math.Cos((Math.PI / 2 - ArrowPointAngleRads) - angleRads), arrowTip.Y, arrowTip.Z - ArcViewArrowSepRadius * Math.Sin((Math.PI / 2 - ArrowPointAngleRads) - angleRads));
            AddPoint(StartEndBorders.Segments, arrowTip);
            AddPoint(StartEndBorders.Segments, arrowPoint1, isStroked: true);
            AddPoint(StartEndBorders.Segments, arrowPoint2, isStroked: true);
            AddPoint(StartEndBorders.Segments, arrowTip);

            StartEndAfterArrow.Segments.Clear();
            StartEndAfterArrow.StartPoint = To2D(new Point3D(ArcViewRadius, 0, 0));
            var arrowHead = To3D(_lastPanAngleDegs, 0, ArcViewOuterRadius);
            // Copies with Y forced to 0, which is already the tip height, so the second figure
            // matches the first.
            var arrowPoint1b = new Point3D(arrowPoint1.X, 0, arrowPoint1.Z);
            var arrowPoint2b = new Point3D(arrowPoint2.X, 0, arrowPoint2.Z);
            AddPoint(StartEndAfterArrow.Segments, arrowHead);
            AddPoint(StartEndAfterArrow.Segments, arrowPoint1b, isStroked: true);
            AddPoint(StartEndAfterArrow.Segments, arrowPoint2b, isStroked: true);
            AddPoint(StartEndAfterArrow.Segments, arrowHead);

            RecalcArrowYPositions();
        }

        /// <summary>
        /// The Y-0 arrows take their height only from these margins, so a height change moves them
        /// without rebuilding.
        /// </summary>
        private void RecalcArrowYPositions()
        {
            ArrowBack.Margin = new Thickness(0, PanTopY, 0, 0);
            ArrowFront.Margin = new Thickness(0, PanBottomY, 0, 0);
        }

        /// <summary>
        /// A vertical line on the rim at the pan angle, from the bottom edge up to the top edge of
        /// the band.
        /// </summary>
        private void RedrawPanAngleLine()
        {
            BuildPath(PanAngleLine, To3D(_lastPanAngleDegs, PanBottomY), To3D(_lastPanAngleDegs, PanTopY));
        }
    }
}
