/*
 * A markup-only WPF user control; its constructor only loads the element tree defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for TEngineDanteHcOptionsTabView.xaml
    /// </summary>
    public partial class TEngineDanteHcOptionsTabView : UserControl
    {
        public TEngineDanteHcOptionsTabView()
        {
            InitializeComponent();
        }
    }
}
