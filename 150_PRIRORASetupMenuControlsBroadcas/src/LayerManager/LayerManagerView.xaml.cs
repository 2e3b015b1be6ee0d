/*
 * Code-behind for a WPF user control; its constructor only loads the XAML layout and adds no
 * logic.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.LayerManager
{
    /// <summary>
    /// Interaction logic for LayerManagerView.xaml
    /// </summary>
    public partial class LayerManagerView : UserControl
    {
        public LayerManagerView()
        {
            this.InitializeComponent();
        }
    }
}
