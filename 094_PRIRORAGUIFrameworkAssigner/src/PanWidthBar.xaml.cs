/*
 * Draws a horizontal bar whose left offset follows a pan value and whose width follows a separate
 * width value, each clamped to its own min/max range. It also places a reference marker from
 * ZeroValue and shows a zero bar when pan sits at the middle of its range. Range and value
 * callbacks run RefreshWidth before RefreshBarPosition; RefreshWidth writes BarWidthValue, whose
 * own callback centres the bar again, so the margin always uses the current width. The two
 * validity properties choose which of the bar, text and empty grids are visible. Pixel sizes come
 * from ActualWidth, so Loaded and SizeChanged redo all three refreshes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class PanWidthBar : UserControl
    {
        /// <summary>
        /// Floor for BarWidthValue so the bar never shrinks below two pixels; also the fixed width
        /// used when the width output is Muted or NotSignal.
        /// </summary>
        private const double m_barMinWidth = 2;

        public PanWidthBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to OutputInvalid and binds two-way; the change callback runs only when the
        /// value actually changes, so the grid switching below happens only after a non-default
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty PanOutputValidProperty =
            DependencyProperty.Register(nameof(PanOutputValid), typeof(OutputValidity),
                typeof(PanWidthBar), new FrameworkPropertyMetadata(OutputValidity.OutputInvalid, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanOutputValidPropertyChanged));

        private static void OnPanOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            // The empty grid shows whenever either output is invalid; the width-validity callback
            // repeats this test, so the result is the same whichever validity changes last.
            if ((control.WidthOutputValid == OutputValidity.OutputInvalid) || (control.PanOutputValid == OutputValidity.OutputInvalid))
            {
                control.EmptyBarGrid.Visibility = Visibility.Visible;
            }
            else
            {
                control.EmptyBarGrid.Visibility = Visibility.Collapsed;
            }
            // When pan is not invalid the bar grid is shown and resized and repositioned from the
            // current values; an invalid pan shows the text grid and hides the zero bar.
            if ((OutputValidity) e.NewValue != OutputValidity.OutputInvalid)
            {
                control.BarGrid.Visibility = Visibility.Visible;
                control.TextBarGrid.Visibility = Visibility.Collapsed;

                // Width is refreshed before position because the left margin is computed from
                // BarWidthValue.
                control.RefreshWidth(control.WidthValue);
                control.RefreshBarPosition(control.PanValue);
            }
            else
            {
                control.BarGrid.Visibility = Visibility.Collapsed;
                control.TextBarGrid.Visibility = Visibility.Visible;
                control.ZeroBar.Visibility = Visibility.Collapsed;
            }
        }

        public OutputValidity PanOutputValid
        {
            get => (OutputValidity)GetValue(PanOutputValidProperty);
            set => SetValue(PanOutputValidProperty, value);
        }

        public static readonly DependencyProperty PanMinValueProperty =
            DependencyProperty.Register(nameof(PanMinValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanMinValuePropertyChanged));

        /// <summary>
        /// A new lower pan bound changes both the clamping and the pixel scale of the position, so
        /// both refreshes run.
        /// </summary>
        private static void OnPanMinValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public double PanMinValue
        {
            get => (double)GetValue(PanMinValueProperty);
            set => SetValue(PanMinValueProperty, value);
        }

        public static readonly DependencyProperty PanMaxValueProperty =
            DependencyProperty.Register(nameof(PanMaxValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanMaxValuePropertyChanged));

        private static void OnPanMaxValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public double PanMaxValue
        {
            get => (double)GetValue(PanMaxValueProperty);
            set => SetValue(PanMaxValueProperty, value);
        }

        /// <summary>
        /// ZeroValue only moves the Reference marker; the ZeroBar visibility is tied to the
        /// midpoint of the pan range instead.
        /// </summary>
        public static readonly DependencyProperty ZeroValueProperty =
            DependencyProperty.Register(nameof(ZeroValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnZeroValuePropertyChanged));

        private static void OnZeroValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshZeroBar();
        }

        public double ZeroValue
        {
            get => (double)GetValue(ZeroValueProperty);
            set => SetValue(ZeroValueProperty, value);
        }

        public static readonly DependencyProperty PanValueProperty =
            DependencyProperty.Register(nameof(PanValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPanValuePropertyChanged));

        /// <summary>
        /// Every pan move recomputes the margin and, through RefreshBarPosition, re-tests whether
        /// the zero bar should show.
        /// </summary>
        private static void OnPanValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public double PanValue
        {
            get => (double)GetValue(PanValueProperty);
            set => SetValue(PanValueProperty, value);
        }

        public static readonly DependencyProperty WidthOutputValidProperty =
            DependencyProperty.Register(nameof(WidthOutputValid), typeof(OutputValidity),
                typeof(PanWidthBar), new FrameworkPropertyMetadata(OutputValidity.OutputInvalid, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthOutputValidPropertyChanged));

        /// <summary>
        /// Unlike the pan-validity callback, this one leaves BarGrid and TextBarGrid visibility as
        /// they are. It updates the empty grid and recomputes, so a Muted or NotSignal width drops
        /// the bar to its minimum width.
        /// </summary>
        private static void OnWidthOutputValidPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            if ((control.WidthOutputValid == OutputValidity.OutputInvalid) || (control.PanOutputValid == OutputValidity.OutputInvalid))
            {
                control.EmptyBarGrid.Visibility = Visibility.Visible;
            }
            else
            {
                control.EmptyBarGrid.Visibility = Visibility.Collapsed;
            }

            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public OutputValidity WidthOutputValid
        {
            get => (OutputValidity)GetValue(WidthOutputValidProperty);
            set => SetValue(WidthOutputValidProperty, value);
        }

        public static readonly DependencyProperty WidthMinValueProperty =
            DependencyProperty.Register(nameof(WidthMinValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthMinValuePropertyChanged));

        private static void OnWidthMinValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public double WidthMinValue
        {
            get => (double)GetValue(WidthMinValueProperty);
            set => SetValue(WidthMinValueProperty, value);
        }

        public static readonly DependencyProperty WidthMaxValueProperty =
            DependencyProperty.Register(nameof(WidthMaxValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthMaxValuePropertyChanged));

        private static void OnWidthMaxValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
        }

        public double WidthMaxValue
        {
            get => (double)GetValue(WidthMaxValueProperty);
            set => SetValue(WidthMaxValueProperty, value);
        }

        public static readonly DependencyProperty WidthValueProperty =
            DependencyProperty.Register(nameof(WidthValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnWidthValuePropertyChanged));

        private static void OnWidthValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshWidth(control.WidthValue);
            control.RefreshBarPosition(control.PanValue);
            // InvertedWidth is true when WidthValue lies below the midpoint of the width range.
            // With min 0 and max 10 the threshold is 5, so 3 gives true and 7 gives false. Within
            // this class it is set only here, so changing the width bounds alone does not update
            // it.
            control.InvertedWidth = (control.WidthValue < (Math.Abs(control.WidthMaxValue + control.WidthMinValue) / 2));
        }

        public double WidthValue
        {
            get => (double)GetValue(WidthValueProperty);
            set => SetValue(WidthValueProperty, value);
        }

        public static readonly DependencyProperty BarWidthValueProperty =
            DependencyProperty.Register(nameof(BarWidthValue), typeof(double), typeof(PanWidthBar), new FrameworkPropertyMetadata(2.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnBarWidthValuePropertyChanged));

        /// <summary>
        /// Every write of BarWidthValue, including those made by RefreshWidth, re-centres the bar
        /// through this callback; being two-way by default, a binding on it receives the computed
        /// pixel widths.
        /// </summary>
        private static void OnBarWidthValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            PanWidthBar control = (PanWidthBar)source;
            control.RefreshBarPosition(control.PanValue);
        }

        public double BarWidthValue
        {
            get => (double)GetValue(BarWidthValueProperty);
            set => SetValue(BarWidthValueProperty, value);
        }

        /// <summary>
        /// Mute's change callback returns at once, so toggling it runs none of the refresh methods.
        /// </summary>
        public static readonly DependencyProperty MuteProperty = DependencyProperty.Register(nameof(Mute), typeof(bool), typeof(PanWidthBar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnMutePropertyChanged));

        private static void OnMutePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            return;
        }

        public bool Mute
        {
            get => (bool)GetValue(MuteProperty);
            set => SetValue(MuteProperty, value);
        }

        /// <summary>
        /// Registered without a callback or two-way default; it is a derived flag written from the
        /// WidthValue callback.
        /// </summary>
        public static readonly DependencyProperty InvertedWidthProperty =
            DependencyProperty.Register(nameof(InvertedWidth), typeof(bool),
                typeof(PanWidthBar), new FrameworkPropertyMetadata(false));

        

        public bool InvertedWidth
        {
            get => (bool)GetValue(InvertedWidthProperty);
            set => SetValue(InvertedWidthProperty, value);
        }

        /// <summary>
        /// The three brush properties have no callbacks, so changing them triggers none of the
        /// refresh methods.
        /// </summary>
        public static readonly DependencyProperty ActiveBarBrushProperty =
            DependencyProperty.Register(nameof(ActiveBarBrush), typeof(Brush), typeof(PanWidthBar), new PropertyMetadata(default(Brush)));

        public Brush ActiveBarBrush
        {
            get => (Brush) GetValue(ActiveBarBrushProperty);
            set => SetValue(ActiveBarBrushProperty, value);
        }

        public static readonly DependencyProperty InactiveBarBrushProperty =
            DependencyProperty.Register(nameof(InactiveBarBrush), typeof(Brush), typeof(PanWidthBar), new PropertyMetadata(default(Brush)));

        public Brush InactiveBarBrush
        {
            get => (Brush) GetValue(InactiveBarBrushProperty);
            set => SetValue(InactiveBarBrushProperty, value);
        }

        public static readonly DependencyProperty BarBackgroundBrushProperty =
            DependencyProperty.Register(nameof(BarBackgroundBrush), typeof(Brush), typeof(PanWidthBar), new PropertyMetadata(default(Brush)));

        public Brush BarBackgroundBrush
        {
            get => (Brush) GetValue(BarBackgroundBrushProperty);
            set => SetValue(BarBackgroundBrushProperty, value);
        }

        #region event handeler
        /// <summary>
        /// Before layout ActualWidth is zero, so sizes computed in property callbacks are redone
        /// once loaded and again on every resize; these handlers and the ZeroValue callback are the
        /// only callers of RefreshZeroBar.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshWidth(WidthValue);
            RefreshBarPosition(PanValue);
            RefreshZeroBar();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RefreshWidth(WidthValue);
            RefreshBarPosition(PanValue);
            RefreshZeroBar();
        }
        #endregion event handeler

        /// <summary>
        /// Converts a width value into a pixel width stored in BarWidthValue: the value is clamped
        /// to the width range, made absolute, and its distance from half the range length is scaled
        /// to ActualWidth.
        /// </summary>
        private void RefreshWidth(double val)
        {
            if(WidthOutputValid == OutputValidity.Muted || WidthOutputValid == OutputValidity.NotSignal)
            {
                BarWidthValue = m_barMinWidth;
                return;
            }

            // Half the range length, not its midpoint: with min -10 and max 10 this is 10.
            double span = (Math.Abs(WidthMaxValue - WidthMinValue) / 2);

            if (val < WidthMinValue)
                val = WidthMinValue;

            if (val > WidthMaxValue)
                val = WidthMaxValue;

            val = Math.Abs(val);

            // With min 0, max 10 and ActualWidth 200, span is 5: a value of 2 gives |5-2|*200/5 =
            // 120, a value of 5 gives 0 and is raised to 2, and a value of 10 gives 200.
            double widthpam = (Math.Abs(span - val) * ActualWidth) / span;
            BarWidthValue = Math.Max(widthpam, m_barMinWidth);
        }

        /// <summary>
        /// Maps the clamped pan value onto the control width and sets a left margin that centres
        /// BarGrid on that pixel. ActualWidth minus 2, then plus 1, keeps the centre between pixel
        /// 1 and ActualWidth-1. With min 0, max 10, ActualWidth 202 and value 5: width 200, centre
        /// 5*200/10+1 = 101, and a bar 20 wide gets margin 91.
        /// </summary>
        private void RefreshBarPosition(double val)
        {
            double span = Math.Abs(PanMaxValue - PanMinValue);

            if (val < PanMinValue)
                val = PanMinValue;

            if (val > PanMaxValue)
                val = PanMaxValue;

            double width = this.ActualWidth - 2;
            // When ActualWidth is exactly 2 the drawable width is zero, so the margin keeps its
            // old value and only the zero-bar visibility is updated.
            if (width != 0)
            {
                double widthpan = ((val - PanMinValue) * width) / span + 1;
                BarGrid.Margin = new Thickness(widthpan - (BarWidthValue / 2), 0 , 0, 0);
                RefreshZeroBarVisiblity(val - PanMinValue, span);
            }
            else
            {
                RefreshZeroBarVisiblity(val - PanMinValue, span);
            }
        }

        /// <summary>
        /// Scales ZeroValue over the pan range length onto the control width plus the marker's own
        /// width, then shifts left by that width. With ZeroValue 5, range 10, ActualWidth 200 and a
        /// marker 4 wide: 5*204/10 = 102, minus 4 gives a left of 98.
        /// </summary>
        private void RefreshZeroBar()
        {
            double span = Math.Abs(PanMaxValue - PanMinValue);
            double zeroPanPosition = ZeroValue * (this.ActualWidth +  Reference.ActualWidth) / span;
            
            zeroPanPosition -= Reference.ActualWidth;
            // Negative margins extend the marker one pixel above and ActualHeight plus one pixels
            // below its layout slot.
            Reference.Margin = new Thickness(0, -1, 0, -1 - this.ActualHeight);
            Canvas.SetLeft(Reference, zeroPanPosition);
        }

        /// <summary>
        /// Shows ZeroBar when the offset from PanMinValue equals half the range, compared in
        /// tenths. With range 10, offsets 4.96 and 5.04 both round to 50 and match, while 5.06
        /// rounds to 51 and does not. Math.Round rounds halves to even by default, so 50.5 becomes
        /// 50.
        /// </summary>
        private void RefreshZeroBarVisiblity(double val, double span)
        {
            if (Math.Round(val * 10) == Math.Round((span * 10) / 2))
            {
                ZeroBar.Visibility = Visibility.Visible;
            }
            else
            {
                ZeroBar.Visibility = Visibility.Collapsed;
            }
        }
    }
}
