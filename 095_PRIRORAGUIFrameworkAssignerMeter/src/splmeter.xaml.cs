/*
 * Code-behind for an SPL meter user control that exposes three dependency properties.
 * MaxDisplayBars is forwarded to the MeterViewModel in DataContext whenever it changes.
 * PeakHoldVisibility and FsMode have no change callbacks, and nothing in this class reads them.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SplMeter.xaml
    /// </summary>
    public partial class SplMeter : UserControl
    {
        public SplMeter()
        {
            InitializeComponent();
        }

        // MaxDisplayBars specifies the maximum number of bars to display at the right hand size, to
        // allow them to be staggered to a maximum height if desired.
        public static readonly DependencyProperty MaxDisplayBarsProperty =
            DependencyProperty.Register("MaxDisplayBars",
            typeof(int),
            typeof(SplMeter),
            new PropertyMetadata(OnMaxDisplayBarsPropertyChanged));

        /// <summary>
        /// Pushes the new value only when DataContext is already a MeterViewModel at that moment,
        /// so a DataContext set later does not receive it from here. Because callbacks run only on
        /// a change, the default of 0 is never pushed.
        /// </summary>
        private static void OnMaxDisplayBarsPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            SplMeter splMeter = (SplMeter)source;
            PRIRORA.UIFramework.Assigner.MeterViewModel meterViewModel = splMeter.DataContext as PRIRORA.UIFramework.Assigner.MeterViewModel;
            if (meterViewModel != null)
            {
                meterViewModel.MaxDisplayBars = splMeter.MaxDisplayBars;
            }
        }
        public int MaxDisplayBars
        {
            get { return (int)GetValue(MaxDisplayBarsProperty); }
            set { SetValue(MaxDisplayBarsProperty, value); }
        }

        // Peak hold visibility
        public static readonly DependencyProperty PeakHoldVisibilityProperty =
            DependencyProperty.Register("PeakHoldVisibility",
            typeof(Visibility),
            typeof(SplMeter),
            new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Defaults to Visible.
        /// </summary>
        public Visibility PeakHoldVisibility
        {
            get { return (Visibility)GetValue(PeakHoldVisibilityProperty); }
            set { SetValue(PeakHoldVisibilityProperty, value); }
        }

        // Whether the meter is in FS mode.
        public static readonly DependencyProperty FsModeProperty =
            DependencyProperty.Register("FsMode",
            typeof(bool),
            typeof(SplMeter),
            new UIPropertyMetadata(false));
        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool FsMode
        {
            get { return (bool)GetValue(FsModeProperty); }
            set { SetValue(FsModeProperty, value); }
        }
    }
}
