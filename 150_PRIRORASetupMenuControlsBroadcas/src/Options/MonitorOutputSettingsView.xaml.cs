namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MonitorOutputSettingsView.xaml
    /// </summary>
    public partial class MonitorOutputSettingsView : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="ShowOutputEnableProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOutputEnableProperty =
            DependencyProperty.Register(
                "ShowOutputEnable", 
                typeof(bool), 
                typeof(MonitorOutputSettingsView), 
                new PropertyMetadata(false));

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorOutputSettingsView"/> class.
        /// </summary>
        public MonitorOutputSettingsView()
        {
            // Loads the XAML; elements bound to ShowOutputEnables read the default false until a
            // caller sets it.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the output enable is shown.
        /// </summary>
        /// <value>
        /// <c>true</c> if show output enable; otherwise, <c>false</c>.
        /// </value>
        public bool ShowOutputEnables
        {
            // The CLR name ShowOutputEnables differs from the registered name "ShowOutputEnable",
            // so XAML bindings and styles use the registered name while code uses this wrapper.
            get { return (bool)this.GetValue(ShowOutputEnableProperty); }
            // SetValue goes through the dependency property system, so bindings to
            // "ShowOutputEnable" update even when this setter is bypassed.
            set { this.SetValue(ShowOutputEnableProperty, value); }
        }
    }
}
