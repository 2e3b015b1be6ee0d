/*
 * Draws a horizontal level meter. Value is clamped to the MinValue–MaxValue range and turned into
 * WidthValue, a pixel width that scales with the control's ActualWidth. A separate zero marker
 * (_zeroImage_b) is placed from ZeroValue. A pointer (_pointer) is centred on the end of the
 * active bar only while RealValue is within 0.1 of zero and ShowZeroValue is set. Property
 * callbacks, Loaded and SizeChanged all lead into UpdateWidthValue, UpdateZeroMarker and Zero, and
 * UpdateWidthValue calls Zero after each non-NaN width so the pointer keeps pace with the bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for LevelBar.xaml
    /// </summary>
    public partial class LevelBar : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Most properties here use BindsTwoWayByDefault, so a binding that names no Mode writes
        /// changes made on the control back to its source.
        /// </summary>
        public static readonly DependencyProperty InputValidProperty =
            DependencyProperty.Register("InputValid", typeof(InputValidity), typeof(LevelBar),
                        new FrameworkPropertyMetadata(InputValidity.Valid, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnInputValidPropertyChanged));

        public InputValidity InputValid
        {
            get { return (InputValidity)GetValue(InputValidProperty); }
            set { SetValue(InputValidProperty, value); }
        }

        private static void OnInputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty OutputValidProperty =
            DependencyProperty.Register("OutputValid", typeof(OutputValidity), typeof(LevelBar),
                        new FrameworkPropertyMetadata(OutputValidity.Valid, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnOutputValidPropertyChanged));

        public OutputValidity OutputValid
        {
            get { return (OutputValidity)GetValue(OutputValidProperty); }
            set { SetValue(OutputValidProperty, value); }
        }

        /// <summary>
        /// Valid shows _mgrid and recomputes WidthValue, because UpdateWidthValue does nothing
        /// while output is Invalid or Unknown and the width may be stale. Any other value hides
        /// _mgrid and leaves WidthValue as it is.
        /// </summary>
        private static void OnOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            if ((OutputValidity)e.NewValue == OutputValidity.Valid)
            {
                levelBar._mgrid.Visibility = Visibility.Visible;
                levelBar.UpdateWidthValue(levelBar.Value);
            }
            else
            {
                levelBar._mgrid.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Minimum value for range.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(LevelBar),
                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMinValuePropertyChanged));

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// Changing the lower bound rescales the bar for the current Value; the zero marker is not
        /// moved here.
        /// </summary>
        private static void OnMinValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            levelBar.UpdateWidthValue(levelBar.Value);
        }

        /// <summary>
        /// Maximum value for range.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(LevelBar),
                        new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMaxValuePropertyChanged));

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// As with MinValue, a new upper bound rescales the bar for the current Value.
        /// </summary>
        private static void OnMaxValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            levelBar.UpdateWidthValue(levelBar.Value);
        }

        /// <summary>
        /// Zero value for range.
        /// </summary>
        public static readonly DependencyProperty ZeroValueProperty =
            DependencyProperty.Register("ZeroValue", typeof(double), typeof(LevelBar),
                        new FrameworkPropertyMetadata(10.0,
                        FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZeroValuePropertyChanged));

        public double ZeroValue
        {
            get { return (double)GetValue(ZeroValueProperty); }
            set { SetValue(ZeroValueProperty, value); }
        }

        /// <summary>
        /// A new ZeroValue only moves the zero marker; WidthValue and the pointer are left
        /// untouched.
        /// </summary>
        private static void OnZeroValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            levelBar.UpdateZeroMarker();
        }

        // Width for active bar
        public static readonly DependencyProperty WidthValueProperty =
            DependencyProperty.Register("WidthValue", typeof(double), typeof(LevelBar));

        /// <summary>
        /// UpdateWidthValue writes this property. It is registered without metadata, so its default
        /// is 0.0 and setting it runs no callback.
        /// </summary>
        public double WidthValue
        {
            get { return (double)GetValue(WidthValueProperty); }
            set { SetValue(WidthValueProperty, value); }
        }

        // Actual value
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(LevelBar),
                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValuePropertyChanged));

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Uses e.NewValue rather than re-reading Value; both hold the new value when the callback
        /// runs.
        /// </summary>
        private static void OnValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            levelBar.UpdateWidthValue((double)e.NewValue);
        }

        /// <summary>
        /// Defaults to double.MinValue, whose magnitude is far above m_zeroPrecision, so the
        /// pointer stays hidden until a value near zero is set.
        /// </summary>
        public static readonly DependencyProperty RealValueProperty =
            DependencyProperty.Register("RealValue", typeof(double), typeof(LevelBar),
                        new FrameworkPropertyMetadata(double.MinValue, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRealValuePropertyChanged));

        public double RealValue
        {
            get { return (double)GetValue(RealValueProperty); }
            set { SetValue(RealValueProperty, value); }
        }

        /// <summary>
        /// Zero shows the pointer only while |RealValue| is strictly below this, so a RealValue of
        /// exactly 0.1 or -0.1 hides it.
        /// </summary>
        private const double m_zeroPrecision = 0.1;

        /// <summary>
        /// Shows or hides the pointer at the current WidthValue as RealValue changes; the bar width
        /// itself is not recomputed.
        /// </summary>
        private static void OnRealValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            levelBar.Zero((double)e.NewValue);
        }

        public static readonly DependencyProperty MuteProperty =
            DependencyProperty.Register("Mute", typeof(bool), typeof(LevelBar),
                        new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMutePropertyChanged));

        public bool Mute
        {
            get { return (bool)GetValue(MuteProperty); }
            set { SetValue(MuteProperty, value); }
        }

        private static void OnMutePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Has no change callback, so a toggle takes effect on the next Zero call. Changes to
        /// RealValue, Value, OutputValid, the range, size or loading trigger that call.
        /// </summary>
        public static readonly DependencyProperty ShowZeroValueProperty =
            DependencyProperty.Register("ShowZeroValue", typeof(bool), typeof(LevelBar),
                        new PropertyMetadata(true));

        public bool ShowZeroValue
        {
            get { return (bool)GetValue(ShowZeroValueProperty); }
            set { SetValue(ShowZeroValueProperty, value); }
        }

        public static readonly DependencyProperty BringZeroMarkerToFrontProperty =
            DependencyProperty.Register("BringZeroMarkerToFront", typeof(bool), typeof(LevelBar),
                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBringZeroMarkerToFrontPropertyChanged));

        public bool BringZeroMarkerToFront
        {
            get { return (bool)GetValue(BringZeroMarkerToFrontProperty); }
            set { SetValue(BringZeroMarkerToFrontProperty, value); }
        }

        /// <summary>
        /// Moves _zeroImage_b in its panel's stacking order: 128 draws it over siblings with a
        /// lower ZIndex, and -127 draws it under siblings with a higher one; the default ZIndex is
        /// 0.
        /// </summary>
        private static void OnBringZeroMarkerToFrontPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            LevelBar levelBar = (LevelBar)source;
            Panel.SetZIndex(levelBar._zeroImage_b, levelBar.BringZeroMarkerToFront ? 128 : -127);
        }

        /// <summary>
        /// The three brush properties default to null and have no change callbacks in this class.
        /// </summary>
        public static readonly DependencyProperty ActiveBarBrushProperty =
            DependencyProperty.Register("ActiveBarBrush", typeof(Brush), typeof(LevelBar),
                        new PropertyMetadata(null));

        public Brush ActiveBarBrush
        {
            get { return (Brush)GetValue(ActiveBarBrushProperty); }
            set { SetValue(ActiveBarBrushProperty, value); }
        }

        public static readonly DependencyProperty InactiveBarBrushProperty =
            DependencyProperty.Register("InactiveBarBrush", typeof(Brush), typeof(LevelBar),
                        new PropertyMetadata(null));

        public Brush InactiveBarBrush
        {
            get { return (Brush)GetValue(InactiveBarBrushProperty); }
            set { SetValue(InactiveBarBrushProperty, value); }
        }

        public static readonly DependencyProperty BarBackgroundBrushProperty =
            DependencyProperty.Register("BarBackgroundBrush", typeof(Brush), typeof(LevelBar),
                        new PropertyMetadata(null));

        public Brush BarBackgroundBrush
        {
            get { return (Brush)GetValue(BarBackgroundBrushProperty); }
            set { SetValue(BarBackgroundBrushProperty, value); }
        }

        /// <summary>
        /// Re-places the zero marker whenever this flag changes, because the flag switches the
        /// marker's vertical margins.
        /// </summary>
        public static readonly DependencyProperty ExtendZeroMarkerOutOfBoundsProperty =
            DependencyProperty.Register("ExtendZeroMarkerOutOfBounds", typeof(bool), typeof(LevelBar),
                        new PropertyMetadata(true,
                        (a, b) => ((LevelBar)a).UpdateZeroMarker()));

        public bool ExtendZeroMarkerOutOfBounds
        {
            get { return (bool)GetValue(ExtendZeroMarkerOutOfBoundsProperty); }
            set { SetValue(ExtendZeroMarkerOutOfBoundsProperty, value); }
        }
        #endregion

        public LevelBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ActualWidth is 0 before layout and every position here scales with it, so the bar and
        /// the marker are recomputed once the control is loaded and again on every resize.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateWidthValue(Value);
            UpdateZeroMarker();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateWidthValue(Value);
            UpdateZeroMarker();
        }

        /// <summary>
        /// Maps value to a pixel width. Example: MinValue 0, MaxValue 10, ActualWidth 200 and value
        /// 4 give (4 − 0) × 200 / 10 = 80. A value of 12 is first clamped to 10 and gives 200, a
        /// full bar.
        /// </summary>
        private void UpdateWidthValue(double value)
        {
            // Leaves WidthValue unchanged while output is Invalid or Unknown, so the previous
            // width remains until output becomes valid again.
            if (OutputValid != OutputValidity.Invalid && OutputValid != OutputValidity.Unknown)
            {
                // Math.Abs keeps the range non-negative. When MinValue equals MaxValue, the
                // clamped value equals MinValue and the division is 0 / 0, which gives NaN.
                var range = Math.Abs(MaxValue - MinValue);
                if (value < MinValue)
                {
                    value = MinValue;
                }
                if (value > MaxValue)
                {
                    value = MaxValue;
                }
                WidthValue = (value - MinValue) * ActualWidth / range;

                // A NaN width, as in the zero-range case, skips the pointer update instead of
                // passing NaN into its position.
                if (!Double.IsNaN(WidthValue))
                {
                    Zero(RealValue);
                }
            }
        }

        /// <summary>
        /// Places the zero marker so its right edge sits at ZeroValue × ActualWidth / range.
        /// Example: ZeroValue 8, range 10, ActualWidth 200 and a marker 4 pixels wide give 160 − 4
        /// = 156 for its left edge.
        /// </summary>
        private void UpdateZeroMarker()
        {
            var range = Math.Abs(MaxValue - MinValue);
            var left = ZeroValue * ActualWidth / range;
            left -= _zeroImage_b.ActualWidth;
            // The bottom margin is the negative of _levelBar's height, so the marker can reach
            // that far past its layout slot. ExtendZeroMarkerOutOfBounds adds a further 2 pixels
            // of overhang at the top and bottom.
            _zeroImage_b.Margin = ExtendZeroMarkerOutOfBounds ? new Thickness(0, -2, 0, -2 - _levelBar.ActualHeight) : new Thickness(0, 0, 0, -_levelBar.ActualHeight);
            // Canvas.Left is an attached property; it positions the marker when the marker's
            // parent is a Canvas.
            Canvas.SetLeft(_zeroImage_b, left);
        }

        /// <summary>
        /// Centres the pointer on the end of the active bar when value is near zero. Example:
        /// WidthValue 80 and a 10-pixel pointer give 75. WidthValue 2 gives −3, clamped to 0.
        /// WidthValue 200 on a 200-wide control gives 195, clamped to 190 so the pointer stays
        /// inside.
        /// </summary>
        private void Zero(double value)
        {
            if (Math.Abs(value) < m_zeroPrecision && ShowZeroValue)
            {
                var pointerLeft = WidthValue - _pointer.ActualWidth / 2.0;
                if (pointerLeft < 0.0)
                {
                    pointerLeft = 0.0;
                }
                if (pointerLeft > ActualWidth - _pointer.ActualWidth)
                {
                    pointerLeft = ActualWidth - _pointer.ActualWidth;
                }
                // A NaN position is skipped, which leaves the pointer's margin and visibility as
                // they were.
                if (!Double.IsNaN(pointerLeft))
                {
                    _pointer.Margin = new Thickness(pointerLeft, 0, 0, 0);
                    _pointer.Visibility = Visibility.Visible;
                }
            }
            else
            {
                _pointer.Visibility = Visibility.Hidden;
            }
        }
    }
}
