/*
 * A WPF meter control that shows one threshold bar and hands all drawing to an
 * AutoMixThresholdMeterVisualHostInterface created in the constructor. Changes to bar data, load
 * state, visibility and size are each forwarded to that object. The brushes, label and font are
 * pushed only from OnRenderSizeChanged, together with the new dimensions.
 */
using System.Windows;
using System.Windows.Media;
using PRIRORA.DisplayUtils;
using PRIRORA.WpfCustomControls;
using SingleMeterBarInfo = PRIRORA.DisplayUtils.MeterFormatConverter.SingleMeterBarInfo;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// User control to host metering displays.
    /// </summary>
    public partial class AutoMixThresholdMeter : MeterView
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label",
            typeof (string),
            typeof (AutoMixThresholdMeter),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty LitFillProperty = DependencyProperty.Register(
            "LitFill",
            typeof(Brush),
            typeof(AutoMixThresholdMeter),
            new PropertyMetadata(null));

        public static readonly DependencyProperty UnlitLabelBrushProperty = DependencyProperty.Register(
            "UnlitLabelBrush",
            typeof(Brush),
            typeof(AutoMixThresholdMeter),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LitLabelBrushProperty = DependencyProperty.Register(
            "LitLabelBrush",
            typeof(Brush),
            typeof(AutoMixThresholdMeter),
            new PropertyMetadata(null));

        /// <summary>
        /// Set by OnSingleMeterBarsPropertyChanged to report whether any bar data is present, so
        /// each bar update overwrites a value set from outside.
        /// </summary>
        public static readonly DependencyProperty HasMeterSourceInfoProperty = DependencyProperty.Register(
            "HasMeterSourceInfo",
            typeof(bool),
            typeof(AutoMixThresholdMeter),
            new PropertyMetadata(false));

        /// <summary>
        /// Created once in the constructor and kept for the control's lifetime, so every handler
        /// below talks to the same instance.
        /// </summary>
        private readonly AutoMixThresholdMeterVisualHostInterface m_meterBarVisualHostInterface;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AutoMixThresholdMeter()
        {
            // Must run first, because MeterBarVisualWrapper comes from the XAML and the host
            // interface attaches its visuals to it two lines below.
            InitializeComponent();

            m_meterBarVisualHostInterface = new AutoMixThresholdMeterVisualHostInterface();
            m_meterBarVisualHostInterface.InitialiseHostedVisuals(MeterBarVisualWrapper);
        }

        public string Label
        {
            get { return (string) GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public Brush LitFill
        {
            get { return (Brush) GetValue(LitFillProperty); }
            set { SetValue(LitFillProperty, value); }
        }

        public Brush UnlitLabelBrush
        {
            get { return (Brush) GetValue(UnlitLabelBrushProperty); }
            set { SetValue(UnlitLabelBrushProperty, value); }
        }

        public Brush LitLabelBrush
        {
            get { return (Brush) GetValue(LitLabelBrushProperty); }
            set { SetValue(LitLabelBrushProperty, value); }
        }

        public bool HasMeterSourceInfo
        {
            get { return (bool) GetValue(HasMeterSourceInfoProperty); }
            set { SetValue(HasMeterSourceInfoProperty, value); }
        }
        
        protected override void OnSingleMeterBarsPropertyChanged()
        {
            SingleMeterBarInfo barInfo;
            // Null and empty collections are treated alike. Only the first bar is shown: with
            // three bars, SingleMeterBars[0] is used and the other two are ignored.
            if (SingleMeterBars == null || SingleMeterBars.Count < 1)
            {
                barInfo = null;
                HasMeterSourceInfo = false;
            }
            else
            {
                barInfo = SingleMeterBars[0];
                HasMeterSourceInfo = true;
            }

            // A one-element array is always passed, holding null when there is no data, so the
            // host always receives exactly one slot.
            m_meterBarVisualHostInterface.SetMeterBarInfo(new [] { barInfo });
        }
       
        private void OnLoadedOrUnloaded(object sender, RoutedEventArgs e)
        {
            // Reads IsLoaded from the control rather than from the event, so one handler gives the
            // right value for both Loaded and Unloaded.
            m_meterBarVisualHostInterface.SetIsLoaded(IsLoaded);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_meterBarVisualHostInterface.SetIsVisible(IsVisible);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Frozen brushes are handed over, so later changes to the control's brushes do not
            // reach what the host already holds.
            m_meterBarVisualHostInterface.SetMeterDimensions(RenderSize.Width, RenderSize.Height);
            // A brush left unset (null, the default of these and of Background) is passed on as
            // null, and the renderer paints it transparent.
            m_meterBarVisualHostInterface.SetIndicatorBrushes((Brush)LitFill?.GetAsFrozen(), (Brush)Background?.GetAsFrozen(), (Brush)LitLabelBrush?.GetAsFrozen(), (Brush)UnlitLabelBrush?.GetAsFrozen());
            // The same Label string is supplied for both text arguments.
            m_meterBarVisualHostInterface.SetIndicatorText(Label, Label);
            // These are inherited Control font properties, so a font set on a parent element
            // reaches the meter here.
            m_meterBarVisualHostInterface.SetTextFontParameters(FontFamily, FontWeight, FontStyle, FontSize);
        }
    }
}
