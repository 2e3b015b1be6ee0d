/*
 * Code-behind for a WPF user control; the constructor just loads the XAML layout and nothing else
 * happens here.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.ShowfilesPresets
{
    /// <summary>
    /// Interaction logic for PresetsManagerView.xaml
    /// </summary>
    public partial class PresetsManagerView : UserControl
    {
        public PresetsManagerView()
        {
            this.InitializeComponent();
        }
    }
}
