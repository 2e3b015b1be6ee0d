/*
 * Hosts the up-mixer plot and owns one UpMixerGraphParamsCalculator, which it exposes through
 * ParamsCalculator so other views can bind to the same instance. The control gives the calculator
 * its laid-out size on load and again on every resize, and connects it to the bias and divergence
 * view models. For each of those two slots a private field records which instance the calculator
 * is currently subscribed to. Property changes, Loaded and Unloaded all go through the same
 * guarded subscribe and unsubscribe methods, so a slot is never subscribed twice.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for UpMixerGraph.xaml
    /// </summary>
    public partial class UpMixerGraph
    {

        /// <summary>
        /// The overall viewmodel - sets the min and max outputs to obtain the correct widths of the thumb
        /// </summary>
        public static readonly DependencyProperty PrimaryViewModelProperty =
            DependencyProperty.Register("PrimaryViewModel", typeof (AssignerControlViewModel), typeof (UpMixerGraph), new PropertyMetadata(null));

        /// <summary>
        /// The routing selection view model
        /// </summary>
        public static readonly DependencyProperty SelectViewModelProperty =
            DependencyProperty.Register("SelectViewModel", typeof (LedSwitchAssignerControlViewModel), typeof (UpMixerGraph), new PropertyMetadata(null));

        /// <summary>
        /// The bias parameter view model from where we get the width and left position of the panned thumb. When BiasVm and DivergenceVm are both given, then BiasVm is used.
        /// </summary>
        public static readonly DependencyProperty BiasVmProperty =
            DependencyProperty.Register("BiasVm", typeof (RealAssignerControlViewModel), typeof (UpMixerGraph), new PropertyMetadata(null, (o, args) => ((UpMixerGraph) o).OnBiasVmChanged()));

        /// <summary>
        /// The divergence parameter view model from where we get the width and left position of the panned thumb. When BiasVm and DivergenceVm are both given, then BiasVm is used.
        /// </summary>
        public static readonly DependencyProperty DivergenceVmProperty =
            DependencyProperty.Register("DivergenceVm", typeof (RealAssignerControlViewModel), typeof (UpMixerGraph), new PropertyMetadata(null, (o, args) => ((UpMixerGraph) o).OnDivergenceVmChanged()));

        /// <summary>
        /// If set to false then the arrows that show where the thumb is relative to the panned plot are not shown.
        /// </summary>
        public static readonly DependencyProperty ShowArrowsProperty =
            DependencyProperty.Register("ShowArrows", typeof (bool), typeof (UpMixerGraph), new PropertyMetadata(true));

        public static readonly DependencyProperty PlotStrokeWidthProperty =
            DependencyProperty.Register("PlotStrokeWidth", typeof(double), typeof(UpMixerGraph), new PropertyMetadata(0.0d));

        public static readonly DependencyProperty PlotStrokeProperty =
            DependencyProperty.Register("PlotStroke", typeof(Brush), typeof(UpMixerGraph), new PropertyMetadata(Brushes.Transparent));
        
        /// <summary>
        /// The backing field is readonly and created with the control, so this property returns the
        /// same calculator for the control's whole lifetime.
        /// </summary>
        public UpMixerGraphParamsCalculator ParamsCalculator
        {
            get { return m_calculator; }
        }

        /// <summary>
        /// Unsubscribes from the instance recorded in m_biasVm, which is the previous value, and
        /// then subscribes the new BiasVm if it is non-null. Trace: setting A subscribes A; setting
        /// B unsubscribes A and then subscribes B; setting null unsubscribes B and does nothing
        /// more.
        /// </summary>
        private void OnBiasVmChanged()
        {
            UnsubscribeFromBiasViewModel();
            SubscribeToBiasViewModelIfNotSubscribed();
        }

        /// <summary>
        /// Same swap as for bias, applied to the divergence slot.
        /// </summary>
        private void OnDivergenceVmChanged()
        {
            UnsubscribeFromDivergenceViewModel();
            SubscribeToDivergenceViewModelIfNotSubscribed();
        }

        private readonly UpMixerGraphParamsCalculator m_calculator = new UpMixerGraphParamsCalculator();

        /// <summary>
        /// Holds the bias view model the calculator is currently subscribed to, or null if there is
        /// none. It stops a second subscription, and it still names the right object to unsubscribe
        /// after BiasVm has already changed.
        /// </summary>
        private RealAssignerControlViewModel m_biasVm;

        /// <summary>
        /// Holds the divergence view model the calculator is currently subscribed to, or null if
        /// there is none; it plays the same role for divergence as m_biasVm does for bias.
        /// </summary>
        private RealAssignerControlViewModel m_divVm;

        public UpMixerGraph()
        {
            SizeChanged += OnSizeChanged;
            InitializeComponent();
            // Unloaded releases both subscriptions and Loaded rebuilds them from the current
            // property values. A control that is removed from the tree and added back therefore
            // resumes with whatever view models are set at that point.
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            SubscribeToBiasViewModelIfNotSubscribed();
            SubscribeToDivergenceViewModelIfNotSubscribed();
            // Sends the laid-out size at load; later size changes arrive through OnSizeChanged.
            m_calculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            UnsubscribeFromBiasViewModel();
            UnsubscribeFromDivergenceViewModel();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            m_calculator.SetMaxWidthAndHeight(ActualWidth, ActualHeight);
        }
        
        #region Depended Dependancy Properties

        public AssignerControlViewModel PrimaryViewModel
        {
            get { return (AssignerControlViewModel)GetValue(PrimaryViewModelProperty); }
            set { SetValue(PrimaryViewModelProperty, value); }
        }

        public LedSwitchAssignerControlViewModel SelectViewModel
        {
            get { return (LedSwitchAssignerControlViewModel)GetValue(SelectViewModelProperty); }
            set { SetValue(SelectViewModelProperty, value); }
        }

        public RealAssignerControlViewModel BiasVm
        {
            get { return (RealAssignerControlViewModel)GetValue(BiasVmProperty); }
            set { SetValue(BiasVmProperty, value); }
        }

        public RealAssignerControlViewModel DivergenceVm
        {
            get { return (RealAssignerControlViewModel)GetValue(DivergenceVmProperty); }
            set { SetValue(DivergenceVmProperty, value); }
        }

        public bool ShowArrows
        {
            get { return (bool)GetValue(ShowArrowsProperty); }
            set { SetValue(ShowArrowsProperty, value); }
        }

        public double PlotStrokeWidth
        {
            get { return (double) GetValue(PlotStrokeWidthProperty); }
            set { SetValue(PlotStrokeWidthProperty, value); }
        }

        public Brush PlotStroke
        {
            get { return (Brush) GetValue(PlotStrokeProperty); }
            set { SetValue(PlotStrokeProperty, value); }
        }
        #endregion
        
        /// <summary>
        /// Does nothing when BiasVm is null or a subscription is already recorded, even if BiasVm
        /// now differs from m_biasVm. For that reason OnBiasVmChanged must unsubscribe first.
        /// </summary>
        public void SubscribeToBiasViewModelIfNotSubscribed()
        {
            if (BiasVm != null && m_biasVm == null)
            {
                m_calculator.SubscribeToBiasVm(BiasVm);
                m_biasVm = BiasVm;
            }
        }

        /// <summary>
        /// Safe to call repeatedly; after the first call m_biasVm is null and later calls do
        /// nothing.
        /// </summary>
        public void UnsubscribeFromBiasViewModel()
        {
            if (m_biasVm != null)
            {
                m_calculator.UnsubscribeFromBiasVm(m_biasVm);
                m_biasVm = null;
            }
        }

        public void SubscribeToDivergenceViewModelIfNotSubscribed()
        {
            // Same guard as for bias: a new subscription is made only when nothing is recorded
            // yet.
            if (DivergenceVm != null && m_divVm == null)
            {
                m_calculator.SubscribeToDivergenceVm(DivergenceVm);
                m_divVm = DivergenceVm;
            }
        }

        public void UnsubscribeFromDivergenceViewModel()
        {
            if (m_divVm != null)
            {
                m_calculator.UnsubscribeFromDivergenceVm(m_divVm);
                m_divVm = null;
            }
        }
    }
}
