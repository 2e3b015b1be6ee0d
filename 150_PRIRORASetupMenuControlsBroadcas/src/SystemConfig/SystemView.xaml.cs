using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SystemConfig
{
    /// <summary>
    ///     Interaction logic for SystemView.xaml
    /// </summary>
    public partial class SystemView
    {
        public SystemView()
        {
            // Builds the visual tree declared in SystemView.xaml.
            InitializeComponent();
        }
    }
}
