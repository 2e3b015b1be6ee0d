using System.Windows.Controls;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
    /// <summary>
    /// Interaction logic for ControlsView.xaml
    /// </summary>
    public partial class ControlsView : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; this view has no handlers.
        /// </summary>
        public ControlsView()
        {
            InitializeComponent();
        }
    }
}
