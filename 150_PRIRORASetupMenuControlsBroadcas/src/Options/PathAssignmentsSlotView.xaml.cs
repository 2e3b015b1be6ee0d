/*
 * WPF user control code-behind; the constructor only loads the slot layout defined in XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class PathAssignmentsSlotView : UserControl
    {
        public PathAssignmentsSlotView()
        {
            InitializeComponent();
        }
    }
}
