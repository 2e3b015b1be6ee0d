/*
 * Code-behind for the user key tally destination settings view that only runs InitializeComponent.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Interaction logic for UserKeyTallyEventDestinationSettingsView.xaml
    /// </summary>
    public partial class UserKeyTallyEventDestinationSettingsView
    {
        public UserKeyTallyEventDestinationSettingsView()
        {
            InitializeComponent();
        }
    }
}
