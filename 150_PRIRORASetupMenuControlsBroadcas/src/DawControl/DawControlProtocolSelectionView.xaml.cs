namespace PRIRORA.SetupMenu.Controls.Broadcast.DawControl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for DawControlProtocolSelectionView.xaml
    /// </summary>
    public partial class DawControlProtocolSelectionView : UserControl
    {
        /// <summary>
        /// Identifies the <see cref="BorderColorProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register("BorderColor", typeof(SolidColorBrush), typeof(DawControlProtocolSelectionView), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="DawControlProtocolSelectionView"/> class.
        /// </summary>
        public DawControlProtocolSelectionView()
        {
            // Loads the XAML; BorderColor bindings inside it resolve against this control once
            // loaded.
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the border color.
        /// </summary>
        /// <value>
        /// The border color.
        /// </value>
        public SolidColorBrush BorderColor
        {
            // The default value is null, so a consumer of BorderColor must cope with no brush when
            // none was set.
            get { return (SolidColorBrush)this.GetValue(BorderColorProperty); }
            set { this.SetValue(BorderColorProperty, value); }
        }
    }
}
