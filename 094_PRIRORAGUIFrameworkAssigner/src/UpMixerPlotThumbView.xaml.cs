/*
 * A PlotThumb that sizes and places itself from the display parameters published by an
 * UpMixerGraphParamsCalculator. Once a calculator is assigned, each DisplayParamsChanged event
 * that carries PanDisplayParamsEventArgs sets the thumb's Width and Height and positions it
 * through its left and top margin. It then decides whether the pan arrows show: they appear only
 * when ShowArrows is set and the thumb is wide enough. SelectViewModel, PrimaryViewModel and the
 * stroke properties are only stored here, with no logic of their own.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls.PlotManipulation;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class UpMixerPlotThumbView : PlotThumb
    {
        #region Dependency Properties
        
        /// <summary> 
        /// Needed for controlling panning.
        /// </summary>
        public static readonly DependencyProperty SelectViewModelProperty =
            DependencyProperty.Register("SelectViewModel", typeof(LedSwitchAssignerControlViewModel), typeof(UpMixerPlotThumbView), new PropertyMetadata(null));

        /// <summary>
        /// Needed for getting the min/max widths (output channels).
        /// </summary>
        public static readonly DependencyProperty PrimaryViewModelProperty =
            DependencyProperty.Register("PrimaryViewModel", typeof(AssignerControlViewModel), typeof(UpMixerPlotThumbView), new PropertyMetadata(null));

        
        /// <summary>
        /// The ARROW fill where we are panned
        /// </summary>
        public static readonly DependencyProperty ArrowFillProperty =
            DependencyProperty.Register("ArrowFill", typeof(SolidColorBrush), typeof(UpMixerPlotThumbView), new PropertyMetadata(null));

        /// <summary>
        /// The ARROW visibility - you can manipulate this from outside to turn ARROW on/off.
        /// </summary>
        public static readonly DependencyProperty ArrowVisibilityProperty =
            DependencyProperty.Register("ArrowVisibility", typeof(Visibility), typeof(UpMixerPlotThumbView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Self explanatory
        /// </summary>
        public static readonly DependencyProperty ArrowWidthProperty =
            DependencyProperty.Register("ArrowWidth", typeof(double), typeof(UpMixerPlotThumbView),
                new PropertyMetadata(20d));

        /// <summary>
        /// Contains parameters needed for width and position of the plot. When changed it will update the position of the panworker graph.
        /// </summary>
        public static readonly DependencyProperty ParamsCalculatorProperty =
            DependencyProperty.Register("ParamsCalculator", typeof(UpMixerGraphParamsCalculator), typeof(UpMixerPlotThumbView), new PropertyMetadata(null, (o, args) => ((UpMixerPlotThumbView) o).OnParamsCalculatorChanged(args)));
                
        /// <summary>
        /// The stroke (outline) thickness of the plot being panned
        /// </summary>
        public static readonly DependencyProperty PlotStrokeWidthProperty =
            DependencyProperty.Register("PlotStrokeWidth", typeof(double), typeof(UpMixerPlotThumbView), new PropertyMetadata(0.0d));

        /// <summary>
        /// The stroke (outline) brush of the plot being panned
        /// </summary>
        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register("PlotStroke", typeof(Brush), typeof(UpMixerPlotThumbView), new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// Shows/Hides the pan arrows when ever a pan occurs.
        /// </summary>
        public static readonly DependencyProperty ShowArrowsProperty =
            DependencyProperty.Register("ShowArrows", typeof(bool), typeof(UpMixerPlotThumbView), new PropertyMetadata(false));
        #endregion

        // ReSharper disable UnusedMember.Local
        private static readonly SolidColorBrush s_redBrush = (SolidColorBrush)Application.Current.TryFindResource("RedPanArrowBrush");
        /// <summary>
        /// Resolved once from application resources when the class is first used. TryFindResource
        /// returns null if the key is missing, and in that case ArrowFill ends up null.
        /// </summary>
        private static readonly SolidColorBrush s_greenBrush = (SolidColorBrush)Application.Current.TryFindResource("GreenPanArrowBrush");
        // ReSharper restore UnusedMember.Local
        
        public UpMixerPlotThumbView()
        {
            InitializeComponent();
        }

        #region Depended Dependancy Properties

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel) GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        public AssignerControlViewModel PrimaryViewModel
        {
            get { return (AssignerControlViewModel) GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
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

        /// <summary>
        /// Feeds the visibility threshold in UpdateArrows: the thumb must be more than three arrow
        /// widths wide for the arrows to show.
        /// </summary>
        public Double ArrowWidth
        {
            get { return (Double)GetValue(ArrowWidthProperty); }
            set
            {
                SetValue(ArrowWidthProperty, value);
            }
        }

        public UpMixerGraphParamsCalculator ParamsCalculator
        {
            get { return (UpMixerGraphParamsCalculator)GetValue(ParamsCalculatorProperty); }
            set { SetValue(ParamsCalculatorProperty, value); }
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

        /// <summary>
        /// Defaults to false in this control, so the arrows stay hidden unless a parent turns them
        /// on.
        /// </summary>
        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }
        #endregion
        
        /// <summary>
        /// Hooks the new calculator's DisplayParamsChanged event; a null new value hooks nothing.
        /// ParamsCalculator already holds the new value by the time this callback runs.
        /// </summary>
        private void OnParamsCalculatorChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is UpMixerGraphParamsCalculator)
            {
                ParamsCalculator.DisplayParamsChanged += PanDisplayParamsChanged;
            }
        }

        /// <summary>
        /// Events whose args are not PanDisplayParamsEventArgs are ignored.
        /// </summary>
        private void PanDisplayParamsChanged(object sender, EventArgs e)
        {
            var args = e as PanDisplayParamsEventArgs;
            if (args != null)
            {
                Width = args.Params.Width;
                Height = args.Params.Height;
                // XOffset and YOffset become the left and top margins, and the right and bottom
                // margins stay 0.
                Margin = new Thickness(args.Params.XOffset, args.Params.YOffset, 0, 0);

                // Runs after Width is assigned, because UpdateArrows reads the new Width.
                UpdateArrows();
            }
        }

        private void UpdateArrows()
        {
            ArrowFill = s_greenBrush;
            // With the default ArrowWidth of 20, a width of 61 shows the arrows and a width of 60
            // hides them.
            if(Width > ArrowWidth * 3 && ShowArrows)
            {
                ArrowVisibility = Visibility.Visible;                
            }
            else
            {
                // Hidden rather than Collapsed, so the arrow keeps its layout space while it is
                // invisible.
                ArrowVisibility = Visibility.Hidden;
            }
        }
    }
}
