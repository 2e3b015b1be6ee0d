using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Routing
{
    /// <summary>
    /// Interaction logic for RouteManipulationButtonsView.xaml
    /// </summary>
    public partial class RouteManipulationButtonsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RouteManipulationButtonsView"/> class.
        /// </summary>
        public RouteManipulationButtonsView()
        {
            // Builds the button layout from XAML; code using the buttons or their handlers has to
            // run after this line.
            this.InitializeComponent();
        }
    }
}
