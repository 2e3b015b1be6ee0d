namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RoutingView.xaml
    /// </summary>
    public partial class RoutingView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutingView"/> class.
        /// </summary>
        public RoutingView()
        {
            // InitializeComponent loads the XAML and creates its named elements, so nothing in
            // this view should touch them before this call.
            InitializeComponent();
        }
    }
}
