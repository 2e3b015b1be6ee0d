/*
 * A WPF meter bar that passes its bound properties and its lifecycle to a
 * CompressorMeterBarVisualHostInterface, which does the drawing. The host object exists only after
 * a subclass calls InitialiseHostedVisuals or AddBarMaskHandler. Every change handler and the
 * resize override use the host, so one of these two methods must run before any property change,
 * resize, load or visibility change reaches the control. Orientation, display type, size, mask
 * brush, load state and visibility are each passed on to the host. The bar list also sets the
 * control's visibility.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static PRIRORA.DisplayUtils.MeterFormatConverter;
using PRIRORA.MeterSlotsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class CompressorMeterBar : MeterBarControl
    {
        #region Constructor
        public CompressorMeterBar()
        {
        }
        #endregion

        #region DependencyProperty: SingleMeterBars
        /// <summary>
        /// Only replacing the list fires the change callback; adding to or removing from the
        /// existing List in place does not.
        /// </summary>
        public List<SingleMeterBarInfo> SingleMeterBars
        {
            get { return (List<SingleMeterBarInfo>)GetValue(SingleMeterBarsProperty); }
            set { SetValue(SingleMeterBarsProperty, value); }
        }

        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register("SingleMeterBars", typeof(List<SingleMeterBarInfo>),
            typeof(CompressorMeterBar), new PropertyMetadata((d,e) => ((CompressorMeterBar) d).OnSingleMeterBarsChanged()));

        #endregion

        #region DependencyProperty: PlotMaskLength
        public double PlotMaskLength
        {
            get { return (double)GetValue(PlotMaskLengthProperty); }
            set { SetValue(PlotMaskLengthProperty, value); }
        }

        public static readonly DependencyProperty PlotMaskLengthProperty =
            DependencyProperty.Register("PlotMaskLength", typeof(double), typeof(CompressorMeterBar), new PropertyMetadata(0.0));
        #endregion

        #region DependencyProperty: MeterOrientation
        public Orientation MeterOrientation
        {
            get { return (Orientation)GetValue(MeterOrientationProperty); }
            set { SetValue(MeterOrientationProperty, value); }
        }
       
        /// <summary>
        /// The default is vertical, which matches the orientation the host sets in its own
        /// constructor, so no callback is needed at start.
        /// </summary>
        public static readonly DependencyProperty MeterOrientationProperty =
            DependencyProperty.Register("MeterOrientation", typeof (Orientation), typeof(CompressorMeterBar),
            new PropertyMetadata(Orientation.Vertical, (d,e) => ((CompressorMeterBar) d).OnMeterOrientationPropertyChanged()));

        protected virtual void OnMeterOrientationPropertyChanged()
        {
            m_barVisualHostInterface.SetOrientation(MeterOrientation);
        }
        #endregion

        #region DependencyProperty: DisplayType

        public MeterDisplayType DisplayType
        {
            get { return (MeterDisplayType)GetValue(DisplayTypeProperty); }
            set { SetValue(DisplayTypeProperty, value); }
        }

        /// <summary>
        /// The current value is also passed to the host when it is created. Later changes reach the
        /// host through the callback.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty =
            DependencyProperty.Register("DisplayType", typeof(MeterDisplayType), typeof(CompressorMeterBar), new PropertyMetadata(MeterDisplayType.CompressorSmall, (d,e) => ((CompressorMeterBar) d).OnDisplayTypeChanged()));

        #endregion

        #region member functions

        /// <summary>
        /// Creates the host and has it build its renderer inside the given wrapper. That renderer
        /// becomes the mask handler.
        /// </summary>
        protected void InitialiseHostedVisuals(VisualWrapper wrapper)
        {
            CreateVisualHostInterface();
            m_barVisualHostInterface.InitialiseHostedVisuals(wrapper);
        }

        /// <summary>
        /// Alternative set-up that uses an externally supplied mask handler instead of creating a
        /// renderer.
        /// </summary>
        protected void AddBarMaskHandler(IHandlesMeterBarUpdates handler)
        {
            CreateVisualHostInterface();
            m_barVisualHostInterface.SetMaskUpdateHandler(handler);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The host gets the whole control's actual size. The mask brush is then rebuilt,
            // because it is derived from the control's current background.
            m_barVisualHostInterface.SetMeterDimensions(ActualWidth, ActualHeight);
            m_barVisualHostInterface.SetBarMaskBrush(GetFrozenBarMaskBrush());
        }

        private void CreateVisualHostInterface()
        {
            // Each call subscribes these handlers again and replaces any earlier host, together
            // with its mask handler.
            Loaded += OnLoad;
            Unloaded += OnUnload;
            IsVisibleChanged += OnIsVisibleChanged;
            // The host takes the display type that is current at this moment.
            m_barVisualHostInterface = new CompressorMeterBarVisualHostInterface(DisplayType);
        }

        private void OnSingleMeterBarsChanged()
        {
            // A null or empty list collapses the control and returns before the host is touched.
            // The host's bar info therefore keeps its earlier value, and the host is never given
            // an empty array.
            if ( SingleMeterBars == null || SingleMeterBars.Count == 0 )
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // ToArray hands the host a snapshot of the list. The host reads only the first
            // element.
            m_barVisualHostInterface.SetMeterBarInfo(SingleMeterBars.ToArray());
            Visibility = Visibility.Visible;
        }

        private Brush GetFrozenBarMaskBrush()
        {
            // BackgroundBrush takes priority, and Background is the fallback. A frozen copy is
            // passed because a frozen WPF Freezable can be used from a thread other than the one
            // that created it.
            return (BackgroundBrush ?? Background).GetAsFrozen() as Brush;
        }
        #endregion

        #region private member functions

        private void OnDisplayTypeChanged()
        {
            m_barVisualHostInterface.SetMeterDisplayType(DisplayType);
        }

        protected virtual void OnLoad(object sender, RoutedEventArgs e)
        {
            // IsLoaded is read instead of a constant, so the same call reports true from Loaded
            // and false from Unloaded.
            m_barVisualHostInterface.SetIsLoaded(IsLoaded);
        }

        protected virtual void OnUnload(object sender, RoutedEventArgs e)
        {
            m_barVisualHostInterface.SetIsLoaded(IsLoaded);
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_barVisualHostInterface.SetIsVisible(IsVisible);
        }
        #endregion

        #region private member variables

        protected CompressorMeterBarVisualHostInterface m_barVisualHostInterface;
        #endregion
    }
}
