/*
 * A markup-only WPF user control; its constructor only loads the element tree defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for DanteHcCardConfigInfo.xaml
    /// </summary>
    public partial class DanteHcCardConfigInfo : UserControl
    {
        public DanteHcCardConfigInfo()
        {
            InitializeComponent();
        }
    }
}
