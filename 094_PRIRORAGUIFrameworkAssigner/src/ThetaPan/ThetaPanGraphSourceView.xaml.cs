namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    using System.Windows;
    using PRIRORA.UIFramework.Assigner.ThetaPan;
    using Media = System.Windows.Media;

    /// <summary>Interaction logic for ThetaPanGraphSourceView.xaml.</summary>
    public partial class ThetaPanGraphSourceView
    {
        #region Dependency properties

        /// <summary>
        ///     The dependency property for the diameter.
        /// </summary>
        public static readonly DependencyProperty DiameterProperty =
            DependencyProperty.Register(nameof(Diameter), typeof(double), typeof(ThetaPanGraphSourceView), new PropertyMetadata(21.0, (o, args) => ((ThetaPanGraphSourceView)o).PositionRotation()));

        /// <summary>
        ///     The dependency property for the outline width.
        /// </summary>
        public static readonly DependencyProperty OutlineWidthProperty =
            DependencyProperty.Register(nameof(OutlineWidth), typeof(double), typeof(ThetaPanGraphSourceView), new PropertyMetadata(2.0));

        /// <summary>
        ///     The dependency property for the fill brush.
        /// </summary>
        public static readonly DependencyProperty FillBrushProperty =
            DependencyProperty.Register(nameof(FillBrush), typeof(Media.Brush), typeof(ThetaPanGraphSourceView), new PropertyMetadata(Media.Brushes.White));

        /// <summary>
        ///     The dependency property for the outline brush.
        /// </summary>
        public static readonly DependencyProperty OutlineBrushProperty =
            DependencyProperty.Register(nameof(OutlineBrush), typeof(Media.Brush), typeof(ThetaPanGraphSourceView), new PropertyMetadata(Media.Brushes.Black));

        /// <summary>
        /// Gets or sets the diameter.
        /// </summary>
        public double Diameter
        {
            get => (double)this.GetValue(DiameterProperty);

            set => this.SetValue(DiameterProperty, value);
        }

        /// <summary>
        /// Gets or sets the width of the outline.
        /// </summary>
        public double OutlineWidth
        {
            get => (double)this.GetValue(OutlineWidthProperty);

            set => this.SetValue(OutlineWidthProperty, value);
        }

        /// <summary>
        /// Gets or sets the fill brush.
        /// </summary>
        public Media.Brush FillBrush
        {
            get => (Media.Brush)this.GetValue(FillBrushProperty);

            set => this.SetValue(FillBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the outline brush.
        /// </summary>
        public Media.Brush OutlineBrush
        {
            get => (Media.Brush)this.GetValue(OutlineBrushProperty);

            set => this.SetValue(OutlineBrushProperty, value);
        }

        #endregion
        #region Constructor

        /// <summary>
        ///     Constructor.
        /// </summary>
        public ThetaPanGraphSourceView()
        {
            this.InitializeComponent();

            // Before the first layout pass ActualHeight is 0, so CenterY stays at 0 until
            // OnSizeChanged runs.
            this.PositionRotation();
        }

        #endregion
        #region Callbacks

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.PositionRotation();
        }

        #endregion

        #region Graphics

        /// <summary>
        /// Positions the rotation.
        /// </summary>
        private void PositionRotation()
        {
            this.rotate.CenterX = this.Diameter * 0.5;
            this.rotate.CenterY = this.ActualHeight * 0.5;
        }

        #endregion
    }
}
