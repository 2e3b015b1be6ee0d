/*
 * A WPF user control whose content comes entirely from its markup, with no code-behind logic.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for SdpDeviceFocusView.xaml
    /// </summary>
    public partial class SdpDeviceFocusView : UserControl
    {
        public SdpDeviceFocusView()
        {
            InitializeComponent();
        }
    }
}
