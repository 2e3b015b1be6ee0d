/*
 * Sizes and places a plot thumb from panner display parameters and colours its arrows. Setting
 * ParamsCalculator subscribes the thumb to that calculator's DisplayParamsChanged event. Each
 * PanDisplayParamsEventArgs then sets Width, Height and a top-left Margin offset, and only after
 * that does UpdateArrows pick the arrow brush and visibility from the new Width. The base touch
 * and mouse overrides have empty bodies, so the PlotThumb handling in those methods does not run
 * for this thumb.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.GUIUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.PlotManipulation;
using PRIRORA.GUIFramework.Assigner.Converters;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for PannerPlotThumbView.xaml.
    /// </summary>
    public partial class PannerPlotThumbView : PlotThumb
    {
        /// <summary>
        /// Both brushes are looked up once, when the type is first used, and Application.Current
        /// must already exist at that point; TryFindResource returns null for a missing key, which
        /// leaves ArrowFill null.
        /// </summary>
        private static readonly SolidColorBrush s_redBrush = (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");
        private static readonly SolidColorBrush s_greenBrush = (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");

        public static readonly DependencyProperty PrimaryViewModelProperty = DependencyProperty.Register("PrimaryViewModel", typeof(AssignerControlViewModel), typeof(PannerPlotThumbView), new PropertyMetadata(null));

        /// <summary>
        /// Its change callback runs OnParamsCalculatorChanged, which wires up the size and position
        /// updates.
        /// </summary>
        public static readonly DependencyProperty ParamsCalculatorProperty = DependencyProperty.Register("ParamsCalculator", typeof(PannerGraphParamsCalculator), typeof(PannerPlotThumbView), new PropertyMetadata((d, e) => ((PannerPlotThumbView)d).OnParamsCalculatorChanged(e)));

        public static readonly DependencyProperty ArrowFillProperty = DependencyProperty.Register("ArrowFill", typeof(SolidColorBrush), typeof(PannerPlotThumbView), new PropertyMetadata(null));

        public static readonly DependencyProperty ArrowVisibilityProperty = DependencyProperty.Register("ArrowVisibility", typeof(Visibility), typeof(PannerPlotThumbView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Defaults to 20, which puts the width threshold for showing arrows above 60.
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register("ArrowWidth", typeof(double), typeof(PannerPlotThumbView), new PropertyMetadata(20.0));

        public static readonly DependencyProperty PlotStrokeWidthProperty = DependencyProperty.Register("PlotStrokeWidth", typeof(double), typeof(PannerPlotThumbView), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PlotStrokeProperty = DependencyProperty.Register("PlotStroke", typeof(Brush), typeof(PannerPlotThumbView), new PropertyMetadata(Brushes.Transparent));

        public static readonly DependencyProperty ShowArrowsProperty = DependencyProperty.Register("ShowArrows", typeof(bool), typeof(PannerPlotThumbView), new PropertyMetadata(false));

        public AssignerControlViewModel PrimaryViewModel
        {
            get { return (AssignerControlViewModel)GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
        }

        public PannerGraphParamsCalculator ParamsCalculator
        {
            get { return (PannerGraphParamsCalculator)GetValue(ParamsCalculatorProperty); }
            set { SetValue(ParamsCalculatorProperty, value); }
        }

        public SolidColorBrush ArrowFill
        {
            get { return (SolidColorBrush)GetValue(ArrowFillProperty); }
            set { SetValue(ArrowFillProperty, value); }
        }

        public Visibility ArrowVisibility
        {
            get { return (Visibility)GetValue(ArrowVisibilityProperty); }
            set { SetValue(ArrowVisibilityProperty, value); }
        }

        public double ArrowWidth
        {
            get { return (double)GetValue(ArrowWidthProperty); }
            set { SetValue(ArrowWidthProperty, value); }
        }

        public double PlotStrokeWidth
        {
            get { return (double)GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public Brush PlotStroke
        {
            get { return (Brush)GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        public PannerPlotThumbView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Red marks an inverted X spread and green a normal one. Arrows show only when ShowArrows
        /// is true and the thumb is wider than three arrow widths: with the default ArrowWidth of
        /// 20, a Width of 61 shows them and a Width of 60 hides them. An unset Width is NaN, so the
        /// comparison fails and the arrows stay hidden; Hidden rather than Collapsed keeps their
        /// layout space.
        /// </summary>
        private void UpdateArrows(bool xSpreadInverted)
        {
            ArrowFill = xSpreadInverted ? s_redBrush : s_greenBrush;

            if (Width > 3 * ArrowWidth && ShowArrows)
            {
                ArrowVisibility = Visibility.Visible;
            }
            else
            {
                ArrowVisibility = Visibility.Hidden;
            }
        }

        /// <inherit/>
        protected override void OnTouchDown(TouchEventArgs args)
        {

        }

        /// <inherit/>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs args)
        {

        }

        /// <inherit/>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {

        }

        /// <inherit/>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {

        }

        /// <inherit/>
        protected override void OnMouseMove(MouseEventArgs e)
        {

        }

        /// <summary>
        /// Subscribes only when the new value is a calculator, so a null value adds no handler;
        /// ParamsCalculator already holds e.NewValue here, so the handler goes onto the new
        /// instance.
        /// </summary>
        private void OnParamsCalculatorChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is PannerGraphParamsCalculator)
            {
                ParamsCalculator.DisplayParamsChanged += PanDisplayParamsChanged;
            }
        }

        /// <summary>
        /// Ignores events whose args are not PanDisplayParamsEventArgs. Width is set before
        /// UpdateArrows because the arrow check reads it. The Margin places the thumb at XOffset
        /// from the left and YOffset from the top, with zero right and bottom.
        /// </summary>
        private void PanDisplayParamsChanged(object sender, EventArgs e)
        {
            PanDisplayParamsEventArgs p = e as PanDisplayParamsEventArgs;
            if (p != null)
            {
                Width = p.Params.Width;
                Height = p.Params.Height;
                Margin = new Thickness(p.Params.XOffset, p.Params.YOffset, 0, 0);
                UpdateArrows(p.Params.XSpreadInverted);
            }
        }
    }
}
