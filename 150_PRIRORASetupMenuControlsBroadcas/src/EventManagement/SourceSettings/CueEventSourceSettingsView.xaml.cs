/*
 * Hosts the cue event source settings layout and only loads its XAML, inheriting EventManager from
 * EventSettingsView.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
    /// <summary>
    /// Interaction logic for CueEventSourceSettingsView.xaml
    /// </summary>
    public partial class CueEventSourceSettingsView : EventSettingsView
    {
        public CueEventSourceSettingsView()
        {
            InitializeComponent();
        }
    }
}
