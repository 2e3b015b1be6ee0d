/*
 * A WPF user control with no behaviour of its own; everything it shows and does comes from its
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for DanteHcBridgeBoxCardView.xaml
    /// </summary>
    public partial class DanteHcBridgeBoxCardView : UserControl
    {
        public DanteHcBridgeBoxCardView()
        {
            InitializeComponent();
        }
    }
}
