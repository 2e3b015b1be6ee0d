using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using PRIRORA.MeterSlotsLib;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools.LoudnessMeter
{
    public partial class LoudnessMeterGraphScale : UserControl
    {
        public LoudnessMeterGraphScale()
        {
            InitializeComponent();
            _grid.SizeChanged += (s, e) => RedrawMarkers();
        }

        #region Dependency Properties

        /// <summary>
        /// The set of dBFS values at which to place scale markers within this scale control.
        /// </summary>
        public static readonly DependencyProperty ScaleMarkerValuesProperty = DependencyProperty.Register(
            "ScaleMarkerValues",
            typeof(double[]),
            typeof(LoudnessMeterGraphScale),
            new PropertyMetadata(
                null,
                (d, e) =>
                {
                    ((LoudnessMeterGraphScale)d).RedrawMarkers();
                }
            )
        );

        /// <summary>
        /// The emulated metering mode to use for this scale.
        /// </summary>
        public static readonly DependencyProperty ScaleTypeProperty = DependencyProperty.Register(
            "ScaleType",
            typeof(MeterDisplayType),
            typeof(LoudnessMeterGraphScale),
            new PropertyMetadata(
                MeterDisplayType.VU_20_A,
                (d, e) =>
                {
                    ((LoudnessMeterGraphScale)d).RedrawMarkers();
                }
            )
        );

        /// <summary>
        /// The brush to use to draw markers in the scale that are above the target value.
        /// </summary>
        public static readonly DependencyProperty OverTargetBrushProperty = DependencyProperty.Register(
            "OverTargetBrush",
            typeof(Brush),
            typeof(LoudnessMeterGraphScale),
            new PropertyMetadata(Brushes.Transparent)
        );

        /// <summary>
        /// The brush to use to draw markers in the scale that are below the target value.
        /// </summary>
        public static readonly DependencyProperty UnderTargetBrushProperty = DependencyProperty.Register(
            "UnderTargetBrush",
            typeof(Brush),
            typeof(LoudnessMeterGraphScale),
            new PropertyMetadata(Brushes.Transparent)
        );

        #endregion

        public double[] ScaleMarkerValues
        {
            get { return (double[])GetValue(ScaleMarkerValuesProperty); }
            set { SetValue(ScaleMarkerValuesProperty, value); }
        }

        public MeterDisplayType ScaleType
        {
            get { return (MeterDisplayType)GetValue(ScaleTypeProperty); }
            set { SetValue(ScaleTypeProperty, value); }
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

        /// <summary>
        /// Markers are rebuilt when the values or the scale type change, and on resize. Before
        /// layout, _grid.ActualHeight is zero, so every marker is skipped.
        /// </summary>
        private void RedrawMarkers()
        {
            _grid.Children.Clear();

            var scaleMarkers = ScaleMarkerValues;
            if (scaleMarkers == null)
                return;

            foreach (double sVal in scaleMarkers)
            {
                // Example: grid height 200 and fill 0.5 give 100. The 1 px line gets a bottom
                // margin of 99, so it covers 99–100 px above the bottom.
                double yVal = MeterTableScale.GetMeterFill(sVal, ScaleType) * _grid.ActualHeight;
                double yScale = System.Math.Floor(yVal);

                // Skip drawing the marker if it falls outside of the visible range of the scale
                if (yScale <= 1.0 || yScale >= _grid.ActualHeight)
                    continue;

                var rect = new Rectangle
                {
                    Height = 1,
                    VerticalAlignment = VerticalAlignment.Bottom,
                    SnapsToDevicePixels = true,
                    Margin = new Thickness(0, 0, 0, yScale - 1),
                    Fill = sVal > 0 ? OverTargetBrush : UnderTargetBrush
                };

                _grid.Children.Add(rect);
            }
        }
    }
}
