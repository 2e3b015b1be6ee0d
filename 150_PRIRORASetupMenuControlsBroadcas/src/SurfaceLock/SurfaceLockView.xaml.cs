/*
 * Code-behind for a WPF user control; construction loads the XAML layout and no other code runs.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SurfaceLock
{
    /// <summary>
    /// Interaction logic for SurfaceLockView.xaml
    /// </summary>
    public partial class SurfaceLockView : UserControl
    {
        public SurfaceLockView()
        {
            this.InitializeComponent();
        }
    }
}
