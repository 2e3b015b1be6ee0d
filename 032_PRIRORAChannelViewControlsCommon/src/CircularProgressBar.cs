/*
 * Draws progress as a circular arc: the percentage FillPct maps linearly onto an angle between
 * MinAngle and MaxAngle, and the control turns that angle into the start point, end point, size
 * and large-arc flag of an arc, exposed as dependency properties. OnPropertyChanged recomputes
 * centre, radius and start point whenever Diameter, ScaleFactor, MinAngle, MaxAngle or
 * SweepDirection change, and then chains into OnFillPctPropertyChanged, which recomputes the end
 * point and the large-arc flag. The cached centre field is the state the two callbacks share, so
 * the end point is only right once the geometry callback has run at least once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.ChannelView.Controls.Common
{
    public class CircularProgressBar : ProgressBar
    {
        /// <summary>
        /// Half of Diameter, written only by OnPropertyChanged; ScaleFactor is not applied here, so
        /// a scaled arc stays centred in the Diameter square. It is 0 until one of the geometry
        /// properties changes.
        /// </summary>
        private double centreXY;

        public CircularProgressBar()
        {
        }

        #region DependencyProperties

        /// <summary>
        /// Brush, label and stroke properties have no change callback and do not feed into the
        /// computed geometry.
        /// </summary>
        public static readonly DependencyProperty ArcBarBrushProperty = DependencyProperty.Register("ArcBarBrush", typeof(Brush), typeof(CircularProgressBar), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty ArcSegmentPointProperty = DependencyProperty.Register("ArcSegmentPoint", typeof(Point), typeof(CircularProgressBar), new PropertyMetadata(new Point(0, 0)));

        public static readonly DependencyProperty ArcSegmentSizeProperty = DependencyProperty.Register("ArcSegmentSize", typeof(Size), typeof(CircularProgressBar), new PropertyMetadata(new Size(0, 0)));

        /// <summary>
        /// Diameter sets the square the arc is placed in; with the default 0, every computed point
        /// collapses to (0, 0).
        /// </summary>
        public static readonly DependencyProperty DiameterProperty = DependencyProperty.Register("Diameter", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(0.00, new PropertyChangedCallback(OnPropertyChanged)));

        public static readonly DependencyProperty EllipseBackgroundProperty = DependencyProperty.Register("EllipseBackground", typeof(Brush), typeof(CircularProgressBar), new PropertyMetadata(Brushes.White));

        /// <summary>
        /// FillPct is read as a percentage: 0 puts the end point at MinAngle and 100 at MaxAngle,
        /// and values outside 0 to 100 carry the arc past those angles because nothing clamps them.
        /// </summary>
        public static readonly DependencyProperty FillPctProperty = DependencyProperty.Register("FillPct", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(0.00, new PropertyChangedCallback(OnFillPctPropertyChanged)));

        public static readonly DependencyProperty IsLargeArcProperty = DependencyProperty.Register("IsLargeArc", typeof(bool), typeof(CircularProgressBar), new PropertyMetadata(false));

        public static readonly DependencyProperty LabelForegroundProperty = DependencyProperty.Register("LabelForeground", typeof(Brush), typeof(CircularProgressBar), new PropertyMetadata(Brushes.Black));

        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(CircularProgressBar));

        /// <summary>
        /// Angles are in degrees, starting at the left of the circle and rising over the top for a
        /// clockwise sweep, because x subtracts the cosine and y subtracts the sine; the default 0
        /// to 180 gives the upper half-circle.
        /// </summary>
        public static readonly DependencyProperty MaxAngleProperty = DependencyProperty.Register("MaxAngle", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(180.0, new PropertyChangedCallback(OnPropertyChanged)));

        public static readonly DependencyProperty MinAngleProperty = DependencyProperty.Register("MinAngle", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(0.0, new PropertyChangedCallback(OnPropertyChanged)));

        public static readonly DependencyProperty PathFigureStartingPointProperty = DependencyProperty.Register("PathFigureStartingPoint", typeof(Point), typeof(CircularProgressBar), new PropertyMetadata(new Point(0, 0)));

        /// <summary>
        /// Derived value, set only by OnPropertyChanged as ScaleFactor times half the Diameter,
        /// hence the private setter.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(0.00));

        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register("ScaleFactor", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(1.0, new PropertyChangedCallback(OnPropertyChanged)));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(CircularProgressBar), new PropertyMetadata(1.00));

        public static readonly DependencyProperty SweepDirectionProperty = DependencyProperty.Register("SweepDirection", typeof(SweepDirection), typeof(CircularProgressBar), new PropertyMetadata(SweepDirection.Clockwise, new PropertyChangedCallback(OnPropertyChanged)));

        #endregion

        #region Properties

        public Brush ArcBarBrush
        {
            get { return (Brush)GetValue(ArcBarBrushProperty); }
            set { SetValue(ArcBarBrushProperty, value); }
        }

        public Point ArcSegmentPoint
        {
            get { return (Point)GetValue(ArcSegmentPointProperty); }
            set { SetValue(ArcSegmentPointProperty, value); }
        }

        public Size ArcSegmentSize
        {
            get { return (Size)GetValue(ArcSegmentSizeProperty); }
            set { SetValue(ArcSegmentSizeProperty, value); }
        }

        public double Diameter
        {
            get { return (double)GetValue(DiameterProperty); }
            set { SetValue(DiameterProperty, value); }
        }

        public Brush EllipseBackground
        {
            get { return (Brush)GetValue(EllipseBackgroundProperty); }
            set { SetValue(EllipseBackgroundProperty, value); }
        }

        public double FillPct
        {
            get { return (double)GetValue(FillPctProperty); }
            set { SetValue(FillPctProperty, value); }
        }

        public bool IsLargeArc
        {
            get { return (bool)GetValue(IsLargeArcProperty); }
            set { SetValue(IsLargeArcProperty, value); }
        }

        public Brush LabelForeground
        {
            get { return (Brush)GetValue(LabelForegroundProperty); }
            set { SetValue(LabelForegroundProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public double MaxAngle
        {
            get { return (double)GetValue(MaxAngleProperty); }
            set { SetValue(MaxAngleProperty, value); }
        }

        public double MinAngle
        {
            get { return (double)GetValue(MinAngleProperty); }
            set { SetValue(MinAngleProperty, value); }
        }

        public Point PathFigureStartingPoint
        {
            get { return (Point)GetValue(PathFigureStartingPointProperty); }
            set { SetValue(PathFigureStartingPointProperty, value); }
        }

        public double Radius
        {
            get { return (double)GetValue(RadiusProperty); }
            private set { SetValue(RadiusProperty, value); }
        }

        public double ScaleFactor
        {
            get { return (double)GetValue(ScaleFactorProperty); }
            set { SetValue(ScaleFactorProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        public SweepDirection SweepDirection
        {
            get { return (SweepDirection)GetValue(SweepDirectionProperty); }
            set { SetValue(SweepDirectionProperty, value); }
        }

        #endregion

        /// <summary>
        /// Recomputes the shared geometry. Example: Diameter 100, ScaleFactor 0.8 and MinAngle 0
        /// give a centre of 50, Radius 40, an ArcSegmentSize of 40 by 40 and a start point of (10,
        /// 50).
        /// </summary>
        private static void OnPropertyChanged(DependencyObject dpdObj, DependencyPropertyChangedEventArgs e)
        {
            CircularProgressBar circularProgressBar = (CircularProgressBar)dpdObj;

            circularProgressBar.centreXY = circularProgressBar.Diameter / 2;
            double num = circularProgressBar.ScaleFactor * (circularProgressBar.Diameter / 2);
            circularProgressBar.Radius = num;

            circularProgressBar.ArcSegmentSize = new Size(num, num);

            double num2 = circularProgressBar.MinAngle * Math.PI / 180;
            double d = circularProgressBar.centreXY - (Math.Cos(num2) * num);
            double d2 = circularProgressBar.centreXY - (Math.Sin(num2) * num);

            // Counter-clockwise sweeps mirror the start horizontally about the centre,
            // e.g. (0, 50) becomes (100, 50).
            circularProgressBar.PathFigureStartingPoint = (circularProgressBar.SweepDirection == SweepDirection.Clockwise) ? new Point(d, d2) : new Point((circularProgressBar.centreXY * 2.0) - d, d2);

            // The end point depends on the centre, Radius, the angle range and SweepDirection, so
            // it has to be refreshed after every geometry change and not only when FillPct
            // changes.
            OnFillPctPropertyChanged(dpdObj, e);
        }

        private static void OnFillPctPropertyChanged(DependencyObject dpdObj, DependencyPropertyChangedEventArgs e)
        {
            CircularProgressBar circularProgressBar = (CircularProgressBar)dpdObj;

            // Linear map from percentage to degrees. Example: MinAngle 0, MaxAngle 180 and FillPct
            // 50 give 90 degrees; with Diameter 100 and ScaleFactor 1 the end point is (50, 0),
            // the top of the circle.
            double num = (circularProgressBar.MaxAngle - circularProgressBar.MinAngle) * circularProgressBar.FillPct * 0.01 + circularProgressBar.MinAngle;
            double num2 = num * Math.PI / 180.0;

            // Clockwise negates the cosine as the start point does, and counter-clockwise flips it
            // to match the mirrored start, so at FillPct 0 the end point equals the start point in
            // both directions.
            double d = circularProgressBar.centreXY + ((circularProgressBar.SweepDirection == SweepDirection.Clockwise) ? (-Math.Cos(num2) * circularProgressBar.Radius) : (Math.Cos(num2) * circularProgressBar.Radius));

            double d2 = circularProgressBar.centreXY - Math.Sin(num2) * circularProgressBar.Radius;

            circularProgressBar.ArcSegmentPoint = new Point(d, d2);

            // The arc spans num minus MinAngle degrees, so the flag is set once that span passes
            // 180. Example: MinAngle 0, MaxAngle 360 and FillPct 75 give 270 and IsLargeArc true.
            circularProgressBar.IsLargeArc = num > 180.0 + circularProgressBar.MinAngle;
        }
    }
}
