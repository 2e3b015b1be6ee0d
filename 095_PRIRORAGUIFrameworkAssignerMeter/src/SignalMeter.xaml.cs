/*
 * A user control that holds four display settings as dependency properties and keeps one of them,
 * MaxDisplayBars, tied to its data context. Each time the data context changes, the property is
 * bound to the context's MaxDisplayBars path. Each change of the property's value is copied into
 * the data context when that context is a MeterViewModel. LargeScale, PeakHoldVisibility and
 * LazyUpdate are only stored here, with defaults of false, Visible and false.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// A signal meter is a user interface control with several meter bars, showing bit depth,
    /// peak levels and level values as supplied by the assigner console.
    /// </summary>
    public partial class SignalMeter: UserControl
    {

        #region Construction

        public SignalMeter()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// Registered with only a change callback, so its default is 0. The callback runs only when
        /// the value actually changes.
        /// </summary>
        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars", typeof(int), typeof(SignalMeter), new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        public static readonly DependencyProperty LargeScaleProperty =
            DependencyProperty.Register("LargeScale", typeof(bool), typeof(SignalMeter), new UIPropertyMetadata(false));

        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility", typeof(Visibility), typeof(SignalMeter), new UIPropertyMetadata(Visibility.Visible));

        public static readonly DependencyProperty LazyUpdateProperty =
            DependencyProperty.Register("LazyUpdate", typeof(bool), typeof(SignalMeter), new UIPropertyMetadata(false));

        #endregion

        #region Implementation

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Re-creating the binding after every data context change points it at the new
            // context. It uses one-way mode, because the registration asks for no two-way default.
            SetBinding(MaxDisplayBarsProperty, "MaxDisplayBars");
        }

        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SignalMeter meter = (SignalMeter)source;
            // With any other data context, the value stays on the control only.
            if (meter.DataContext is MeterViewModel viewModel)
            {
                viewModel.MaxDisplayBars = meter.MaxDisplayBars;
            }
        }

        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }

        public bool LargeScale
        {
            get { return (bool)GetValue(LargeScaleProperty); }
            set { SetValue(LargeScaleProperty, value); }
        }

       public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        public bool LazyUpdate
        {
            get { return (bool)GetValue(LazyUpdateProperty); }
            set { SetValue(LazyUpdateProperty, value); }
        }

        #endregion
    }
}
