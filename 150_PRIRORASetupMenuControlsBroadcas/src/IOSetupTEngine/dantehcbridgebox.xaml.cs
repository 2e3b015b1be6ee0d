/*
 * A WPF user control whose content comes entirely from its markup, with no code-behind logic.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for DanteHcBridgeBox.xaml
    /// </summary>
    public partial class DanteHcBridgeBox : UserControl
    {
        public DanteHcBridgeBox()
        {
            InitializeComponent();
        }
    }
}
