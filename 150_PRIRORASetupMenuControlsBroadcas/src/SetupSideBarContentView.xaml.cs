/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout when constructed,
 * with no further logic.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast
{
    /// <summary>
    /// Interaction logic for SetupSideBarContentView.xaml
    /// </summary>
    public partial class SetupSideBarContentView : UserControl
    {
        public SetupSideBarContentView()
        {
            this.InitializeComponent();
        }
    }
}
