namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    using System;
    using System.Windows;
    using PRIRORA.UIFramework.Assigner.ThetaPan;
    using Data = System.Windows.Data;
    using Media = System.Windows.Media;

    /// <summary>
    ///     Interaction logic for ThetaPanGraphSourceArcView.xaml.
    /// </summary>
    public partial class ThetaPanGraphSourceArcView
    {
        #region Constants

        /// <summary>
        /// An ArcSegment whose start and end points coincide draws nothing, so a full turn is
        /// capped just short of 360 degrees to keep a visible, nearly closed circle.
        /// </summary>
        private const double MaxAngleDifference = 359.5;

        #endregion

        #region Variables

        /// <summary>
        ///     The radius of the arc.
        /// </summary>
        private double Radius;

        /// <summary>
        ///     The centre point of the arc.
        /// </summary>
        private Point Centre;

        #endregion

        #region Dependency properties

        /// <summary>
        ///     The dependency property for the start angle.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty =
            DependencyProperty.Register("StartAngle", typeof(double), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(0.0, (o, args) => ((ThetaPanGraphSourceArcView)o).RedrawArc()));

        /// <summary>
        ///     The dependency property for the end angle.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty =
            DependencyProperty.Register("EndAngle", typeof(double), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(0.0, (o, args) => ((ThetaPanGraphSourceArcView)o).RedrawArc()));

        /// <summary>
        ///     The dependency property for the line brush.
        /// </summary>
        public static readonly DependencyProperty LineBrushProperty =
            DependencyProperty.Register("LineBrush", typeof(Media.Brush), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(Media.Brushes.White));

        /// <summary>
        ///     The dependency property for the line width.
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty =
            DependencyProperty.Register("LineWidth", typeof(double), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(4.0));

        /// <summary>
        ///     The dependency property for the length of the black centre line.
        /// </summary>
        public static readonly DependencyProperty CentreLineLengthProperty =
            DependencyProperty.Register("CentreLineLength", typeof(double), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(18.0, (o, args) => ((ThetaPanGraphSourceArcView)o).RedrawArc()));

        /// <summary>
        ///     The dependency property for the remainder visibility.
        /// </summary>
        public static readonly DependencyProperty RemainderVisibilityProperty =
            DependencyProperty.Register("RemainderVisibility", typeof(Visibility), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(Visibility.Visible, (o, args) => ((ThetaPanGraphSourceArcView)o).RedrawRemainderArc()));

        /// <summary>
        ///     The dependency property for the remainder line width.
        /// </summary>
        public static readonly DependencyProperty RemainderLineWidthProperty =
            DependencyProperty.Register("RemainderLineWidth", typeof(double), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(2.0));

        /// <summary>
        ///     The dependency property for the remainder stroke dash array.
        /// </summary>
        public static readonly DependencyProperty RemainderStrokeDashArrayProperty =
            DependencyProperty.Register("RemainderStrokeDashArray", typeof(Media.DoubleCollection), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(new Media.DoubleCollection(new[] { 1.0, 2.6 })));

        /// <summary>
        ///     The dependency property for the pie mode.
        /// </summary>
        public static readonly DependencyProperty PieModeProperty =
            DependencyProperty.Register("PieMode", typeof(bool), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(false, (o, args) => ((ThetaPanGraphSourceArcView)o).RedrawArc()));

        /// <summary>
        ///     The dependency property for the pie fill brush.
        /// </summary>
        public static readonly DependencyProperty PieFillBrushProperty =
            DependencyProperty.Register("PieFillBrush", typeof(Media.Brush), typeof(ThetaPanGraphSourceArcView), new PropertyMetadata(Media.Brushes.Gray));

        /// <summary>
        /// Gets or sets the start angle.
        /// </summary>
        public double StartAngle
        {
            get => (double)this.GetValue(StartAngleProperty);

            set => this.SetValue(StartAngleProperty, value);
        }

        /// <summary>
        /// Gets or sets the end angle.
        /// </summary>
        public double EndAngle
        {
            get => (double)this.GetValue(EndAngleProperty);

            set => this.SetValue(EndAngleProperty, value);
        }

        /// <summary>
        /// Gets or sets the line brush.
        /// </summary>
        public Media.Brush LineBrush
        {
            get => (Media.Brush)this.GetValue(LineBrushProperty);

            set => this.SetValue(LineBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the line width.
        /// </summary>
        public double LineWidth
        {
            get => (double)this.GetValue(LineWidthProperty);

            set => this.SetValue(LineWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the length of the black centre line.
        /// </summary>
        public double CentreLineLength
        {
            get => (double)this.GetValue(CentreLineLengthProperty);

            set => this.SetValue(CentreLineLengthProperty, value);
        }

        /// <summary>
        /// Gets or sets the remainder visibility.
        /// </summary>
        public Visibility RemainderVisibility
        {
            get => (Visibility)this.GetValue(RemainderVisibilityProperty);

            set => this.SetValue(RemainderVisibilityProperty, value);
        }

        /// <summary>
        /// Gets or sets the remainder line width.
        /// </summary>
        public double RemainderLineWidth
        {
            get => (double)this.GetValue(RemainderLineWidthProperty);

            set => this.SetValue(RemainderLineWidthProperty, value);
        }

        /// <summary>
        /// Dash pattern for the remainder circle. Its default collection instance is shared by
        /// every control that does not set its own value.
        /// </summary>
        public Media.DoubleCollection RemainderStrokeDashArray
        {
            get => (Media.DoubleCollection)this.GetValue(RemainderStrokeDashArrayProperty);

            set => this.SetValue(RemainderStrokeDashArrayProperty, value);
        }

        public bool PieMode
        {
            get => (bool)this.GetValue(PieModeProperty);

            set => this.SetValue(PieModeProperty, value);
        }

        public Media.Brush PieFillBrush
        {
            get => (Media.Brush)this.GetValue(PieFillBrushProperty);

            set => this.SetValue(PieFillBrushProperty, value);
        }

        #endregion

        /// <summary>
        /// Gets the view model referenced from the data context. 
        /// Returns null if the data context is not a view model.
        /// </summary>
        private ThetaPanGraphSourceArcViewModel ArcVm => this.DataContext as ThetaPanGraphSourceArcViewModel;

        /// <summary>
        ///     Constructor.
        /// </summary>
        public ThetaPanGraphSourceArcView()
        {
            this.InitializeComponent();

            this.UpdateReference();

            this.RedrawStaticContent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.UpdateReference();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.RedrawStaticContent();
        }

        /// <summary>
        /// Binds StartAngle and EndAngle to the view model's angles. A data context that is not a
        /// ThetaPanGraphSourceArcViewModel leaves any earlier bindings in place. TargetNullValue
        /// makes a null source angle show as 0.
        /// </summary>
        private void UpdateReference()
        {
            var arcVm = this.ArcVm;

            if (arcVm is null)
            {
                return;
            }

            this.SetBinding(StartAngleProperty, new Data.Binding
            {
                Source         = arcVm,
                Path           = new PropertyPath(nameof(arcVm.StartAngle)),
                TargetNullValue = 0.0,
            });

            this.SetBinding(EndAngleProperty, new Data.Binding
            {
                Source          = arcVm,
                Path            = new PropertyPath(nameof(arcVm.EndAngle)),
                TargetNullValue = 0.0,
            });
        }

        /// <summary>
        /// Converts an angle measured clockwise from the top of the circle into canvas coordinates
        /// around Centre. Y is subtracted because canvas Y grows downwards. For example, 90 degrees
        /// with radius 50 and centre (50, 50) gives (100, 50).
        /// </summary>
        private Point GetCartesian(double thetaFromTop, double? radius = null)
        {
            if (radius is null)
            {
                radius = this.Radius;
            }

            var theta = Math.PI * thetaFromTop / 180.0;

            return new Point
            {
                X = this.Centre.X + (radius.Value * Math.Sin(theta)),
                Y = this.Centre.Y - (radius.Value * Math.Cos(theta)),
            };
        }

        /// <summary>
        /// Radius and Centre must be updated before either arc is redrawn, because both drawing
        /// methods read them through GetCartesian.
        /// </summary>
        private void RedrawStaticContent()
        {
            this.ResizeCanvas();
            this.RedrawArc();
            this.RedrawRemainderArc();
        }

        /// <summary>
        /// The radius is half the smaller side, so the circle always fits inside the control. A 200
        /// by 100 control gives radius 50 and centre (100, 50). Before the first layout pass both
        /// sizes are 0, so everything collapses onto the origin until SizeChanged fires.
        /// </summary>
        private void ResizeCanvas()
        {
            var canWidth = this.ActualWidth;
            var canHeigh = this.ActualHeight;

            this.Radius      = 0.5 * Math.Min(canWidth, canHeigh);
            this.Centre.X = 0.5 * canWidth;
            this.Centre.Y = 0.5 * canHeigh;

            this.cirArcSeg.Size = new Size(this.Radius, this.Radius);
        }

        /// <summary>
        /// Resizes the arc.
        /// </summary>
        private void RedrawArc()
        {
            var sa = this.StartAngle;
            var ea = this.EndAngle;
            // The midpoint is taken before the end angle is capped, so the centre mark follows the
            // requested range. For example, 0 to 360 puts it at 180 degrees, while the arc ends at
            // 359.5.
            var ma = sa + (0.5 * (ea - sa));

            if (ea > sa + MaxAngleDifference)
            {
                ea = sa + MaxAngleDifference;
            }

            this.secStart.StartPoint = this.GetCartesian(sa);
            this.cirArcSeg.Point     = this.GetCartesian(ea);
            // Without this flag WPF takes the shorter of the two possible arcs, so a 270 degree
            // sweep would be drawn as 90 degrees.
            this.cirArcSeg.IsLargeArc = (ea - sa) > 180.0;

            var halCenLen = 0.5 * this.CentreLineLength;

            // The centre mark straddles the arc, reaching half its length inside and half outside
            // the radius. With the default 18 it spans radius minus 9 to radius plus 9.
            this.secCentreLine.StartPoint = this.GetCartesian(ma, this.Radius - halCenLen);
            this.lineCentreLine.Point     = this.GetCartesian(ma, this.Radius + halCenLen);

            // Pie mode closes the figure through the centre to make a filled slice. Arc mode sends
            // the line segment to the arc's own end point, so it adds no length and only the arc
            // shows.
            if (this.PieMode)
            {
                this.LineArcSeg.Point = this.Centre;
                this.secStart.IsClosed = true;
                this.secStart.IsFilled = true;
            }
            else
            {
                this.LineArcSeg.Point = this.cirArcSeg.Point;
                this.secStart.IsClosed = false;
                this.secStart.IsFilled = false;
            }
        }

        /// <summary>
        /// Draws the dashed full circle behind the arc. When hidden, it is skipped and only brought
        /// up to date on the next size change or visibility change.
        /// </summary>
        private void RedrawRemainderArc()
        {
            if (this.RemainderVisibility != Visibility.Visible)
            {
                return;
            }

            // The size is set again here because this method also runs on its own when visibility
            // changes, not only after ResizeCanvas.
            this.cirOtherArcSeg.Size = new Size(this.Radius, this.Radius);
            this.secOtherStart.StartPoint  = this.GetCartesian(0.0);
            // Runs from the top to 359.5 degrees, using the same cap as the source arc so that the
            // start and end points never coincide.
            this.cirOtherArcSeg.Point      = this.GetCartesian(MaxAngleDifference);
        }
    }
}
