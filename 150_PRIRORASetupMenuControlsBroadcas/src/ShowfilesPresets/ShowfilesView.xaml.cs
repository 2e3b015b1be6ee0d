/*
 * Code-behind for a WPF user control whose constructor only loads the XAML layout, adding no
 * behaviour.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ShowfilesPresets
{
    /// <summary>
    /// Interaction logic for ShowfilesView.xaml
    /// </summary>
    public partial class ShowfilesView : UserControl
    {
        public ShowfilesView()
        {
            this.InitializeComponent();
        }
    }
}
