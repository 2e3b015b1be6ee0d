/*
 * Hosts an auto-mix meter bar whose drawing is done by an AutoMixMeterBarVisualHostInterface,
 * which the constructor builds over BarVisualWrapper; the control itself only forwards state to
 * it. Brush changes, the list of bar descriptions, render size, visibility and loaded state each
 * reach the host through their own setter. The host must exist before anything is forwarded, so it
 * is created right after InitializeComponent. The BarBrush callback tolerates an unassigned host,
 * but the SingleMeterBars path uses it directly.
 */
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for AutoMixMeterBar.xaml
    /// </summary>
    public partial class AutoMixMeterBar
    {
        #region Dependency Property: BarBrush Property

        public static readonly DependencyProperty BarBrushProperty =
            DependencyProperty.Register(
                nameof(BarBrush),
                typeof(Brush),
                typeof(AutoMixMeterBar),
                new PropertyMetadata(null,
                    OnBarBrushPropertyChangedCallback));

        private static void OnBarBrushPropertyChangedCallback(
            DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var meterView = (AutoMixMeterBar)d;
            // The null-conditional call skips forwarding while m_visualHostInterface is still
            // unassigned. Bar_Loaded sends BarBrush again, so a value set that early still reaches
            // the host once the control loads.
            if (meterView.BarBrush != null)
                meterView.m_visualHostInterface?.SetMeterBarBackgroundBrush((Brush)meterView.BarBrush.GetAsFrozen());
        }

        public Brush BarBrush
        {
            get => (Brush)GetValue(BarBrushProperty);
            set => SetValue(BarBrushProperty, value);
        }

        #endregion BarBrush Dependency Property

        #region DisplayType Dependency Property

        /// <summary>
        /// Defaults to PathAutoMix; no change callback is registered, so setting it triggers
        /// nothing in this class.
        /// </summary>
        public static readonly DependencyProperty DisplayTypeProperty =
            DependencyProperty.Register(
                nameof(DisplayType),
                typeof(MeterDisplayType),
                typeof(AutoMixMeterBar),
                new PropertyMetadata(MeterDisplayType.PathAutoMix));

        public MeterDisplayType DisplayType
        {
            get => (MeterDisplayType)GetValue(DisplayTypeProperty);
            set => SetValue(DisplayTypeProperty, value);
        }

        #endregion DisplayType Dependency Property

        #region SingleMeterBars Dependency Property

        /// <summary>
        /// The metadata supplies only a callback, so the default value is null and the control
        /// keeps its initial visibility until a value is first assigned.
        /// </summary>
        public static readonly DependencyProperty SingleMeterBarsProperty =
            DependencyProperty.Register(
                nameof(SingleMeterBars),
                typeof(List<MeterFormatConverter.SingleMeterBarInfo>),
                typeof(AutoMixMeterBar),
                new PropertyMetadata(OnSingleMeterBarsPropertyChanged));

        private static void OnSingleMeterBarsPropertyChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var meterView = (AutoMixMeterBar)d;
            meterView.PopulateBarData();
        }

        private void PopulateBarData()
        {
            // A null or empty list hides the whole control instead of sending an empty array to
            // the host; any non-empty list makes it visible again.
            if (SingleMeterBars == null || SingleMeterBars.Count == 0)
            {
                Visibility = Visibility.Collapsed;
                return;
            }

            // ToArray hands the host a snapshot. Adding to the same List instance later neither
            // reaches the host nor raises this callback, because the callback fires only when a
            // different list is assigned.
            m_visualHostInterface.SetMeterBarInfo(SingleMeterBars.ToArray());
            Visibility = Visibility.Visible;
        }

        public List<MeterFormatConverter.SingleMeterBarInfo>  SingleMeterBars
        {
            get => (List<MeterFormatConverter.SingleMeterBarInfo>) GetValue(SingleMeterBarsProperty);
            set => SetValue(SingleMeterBarsProperty, value);
        }

        #endregion

        private readonly AutoMixMeterBarVisualHostInterface m_visualHostInterface;

        public AutoMixMeterBar()
        {
            InitializeComponent();
            m_visualHostInterface = new AutoMixMeterBarVisualHostInterface();
            m_visualHostInterface.InitialiseHostedVisuals(BarVisualWrapper);
        }

        /// <summary>
        /// Forwards IsVisible rather than Visibility, so the host also learns when an ancestor
        /// hides this bar.
        /// </summary>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            m_visualHostInterface.SetIsVisible(IsVisible);
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Sends the laid-out size after every size change, so the host always has the current
            // dimensions.
            m_visualHostInterface.SetMeterDimensions(ActualWidth, ActualHeight);
        }

        /// <summary>
        /// Brushes are sent frozen. A null BarBrush is not sent; a null BackgroundBrush would
        /// throw here, since GetAsFrozen is called on it directly.
        /// </summary>
        private void Bar_Loaded(object sender, RoutedEventArgs e)
        {
            m_visualHostInterface.SetIsLoaded(IsLoaded);
            m_visualHostInterface.SetBarMaskBrush((Brush)BackgroundBrush.GetAsFrozen());
            if (BarBrush != null)
                m_visualHostInterface.SetMeterBarBackgroundBrush((Brush)BarBrush.GetAsFrozen());
        }

        /// <summary>
        /// Reports the current IsLoaded value on unload; brushes and bar data sent earlier are not
        /// cleared here.
        /// </summary>
        private void Bar_Unloaded(object sender, RoutedEventArgs e)
        {
            m_visualHostInterface.SetIsLoaded(IsLoaded);
        }
    }
}
