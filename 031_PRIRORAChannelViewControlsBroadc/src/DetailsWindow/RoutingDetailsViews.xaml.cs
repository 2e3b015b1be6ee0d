/*
 * Four routing-detail user controls follow one pattern: each registers its own LockRouting
 * dependency property with default false, and its main button click asks the view model to toggle
 * routing in. The click handler acts only when LockRouting is false and the DataContext has the
 * expected view-model type, so a locked view or a mismatched context makes the click a no-op. Each
 * class registers LockRouting against its own owner type, so the four properties are independent
 * and can be bound separately from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.GUIFramework.Assigner;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for StemDetailsView.xaml
    /// </summary>
    public partial class StemDetailsView : UserControl
    {
        public StemDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with owner StemDetailsView and default false, so routing is unlocked until a
        /// binding or setter changes it.
        /// </summary>
        public static readonly DependencyProperty LockRoutingProperty =
            DependencyProperty.Register("LockRouting", typeof (bool), typeof (StemDetailsView), new PropertyMetadata(false));

        /// <summary>
        /// CLR wrapper over the dependency property; XAML bindings go through the property system,
        /// not this getter and setter.
        /// </summary>
        public bool LockRouting
        {
            get { return (bool) GetValue(LockRoutingProperty); }
            set { SetValue(LockRoutingProperty, value); }
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // The is check guards the cast below; with LockRouting true or any other DataContext,
            // ToggleRouteIn is not called.
            if (!LockRouting && DataContext is StemDetailsViewModel)
            {
                (DataContext as StemDetailsViewModel).ToggleRouteIn();
            }
        }
    }

    /// <summary>
    /// Interaction logic for AuxDetailsView.xaml
    /// </summary>
    public partial class AuxDetailsView : UserControl
    {
        public AuxDetailsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Same name as the other views' properties but owned by AuxDetailsView, so WPF keeps it
        /// separate.
        /// </summary>
        public static readonly DependencyProperty LockRoutingProperty =
            DependencyProperty.Register("LockRouting", typeof(bool), typeof(AuxDetailsView), new PropertyMetadata(false));

        public bool LockRouting
        {
            get { return (bool)GetValue(LockRoutingProperty); }
            set { SetValue(LockRoutingProperty, value); }
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // Same gate as the stem view, checked against AuxDetailsViewModel, named through its
            // namespace path.
            if (!LockRouting && DataContext is ViewModels.Broadcast.DetailsWindow.AuxDetailsViewModel)
            {
                (DataContext as ViewModels.Broadcast.DetailsWindow.AuxDetailsViewModel).ToggleRouteIn();
            }
        }
    }

    /// <summary>
    /// Interaction logic for MixMinusDetailsView.xaml
    /// </summary>
    public partial class MixMinusDetailsView : UserControl
    {
        public MixMinusDetailsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// LockRouting registered under MixMinusDetailsView, default false.
        /// </summary>
        public static readonly DependencyProperty LockRoutingProperty =
            DependencyProperty.Register("LockRouting", typeof(bool), typeof(MixMinusDetailsView), new PropertyMetadata(false));

        public bool LockRouting
        {
            get { return (bool)GetValue(LockRoutingProperty); }
            set { SetValue(LockRoutingProperty, value); }
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // Here the expected context is MixMinusBusDetailsViewModel; any other type skips the
            // toggle.
            if (!LockRouting && DataContext is MixMinusBusDetailsViewModel)
            {
                (DataContext as MixMinusBusDetailsViewModel).ToggleRouteIn();
            }
        }
    }

    /// <summary>
    /// Interaction logic for TrackBusDetailsView.xaml
    /// </summary>
    public partial class TrackBusDetailsView : UserControl
    {
        public TrackBusDetailsView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// LockRouting registered under TrackBusDetailsView, default false.
        /// </summary>
        public static readonly DependencyProperty LockRoutingProperty =
            DependencyProperty.Register("LockRouting", typeof(bool), typeof(TrackBusDetailsView), new PropertyMetadata(false));

        public bool LockRouting
        {
            get { return (bool)GetValue(LockRoutingProperty); }
            set { SetValue(LockRoutingProperty, value); }
        }

        private void MainButton_Click(object sender, RoutedEventArgs e)
        {
            // Toggles only for an unlocked view whose DataContext is a TrackBusDetailsViewModel.
            if (!LockRouting && DataContext is TrackBusDetailsViewModel)
            {
                (DataContext as TrackBusDetailsViewModel).ToggleRouteIn();
            }
        }
    }
}
