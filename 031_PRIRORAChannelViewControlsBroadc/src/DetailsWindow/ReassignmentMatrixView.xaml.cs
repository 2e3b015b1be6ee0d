/*
 * Code-behind without logic; the reassignment matrix is laid out and bound entirely in XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for ReassignmentMatrixView.xaml
    /// </summary>
    public partial class ReassignmentMatrixView : UserControl
    {
        public ReassignmentMatrixView()
        {
            InitializeComponent();
        }
    }
}
