using System.Windows;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="CueEventDestinationSettingsView"/> component.
    /// </summary>
    public partial class CueEventDestinationSettingsView
    {
        /// <summary>
        /// Creates a new instance of CueEventDestinationSettingsView class.
        /// </summary>
        public CueEventDestinationSettingsView()
        {
            // Only loads the XAML-defined content. This view has no handlers of its own.
            InitializeComponent();
        }
    }
}
