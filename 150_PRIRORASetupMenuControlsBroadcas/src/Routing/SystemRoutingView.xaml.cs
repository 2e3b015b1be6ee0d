namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SystemRoutingView.xaml
    /// </summary>
    public partial class SystemRoutingView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemRoutingView"/> class.
        /// </summary>
        public SystemRoutingView()
        {
            // Loads the XAML markup; without this call the control would render empty and its
            // bindings would never be set up.
            InitializeComponent();
        }
    }
}
