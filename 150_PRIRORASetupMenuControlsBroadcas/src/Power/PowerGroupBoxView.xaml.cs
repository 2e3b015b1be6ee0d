/*
 * Code-behind for a WPF GroupBox whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Power
{
    /// <summary>
    /// Interaction logic for PowerGroupBoxView.xaml
    /// </summary>
    public partial class PowerGroupBoxView : GroupBox
    {
        public PowerGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
