/*
 * Code-behind for the meter sources group box; it only loads its XAML, and the markup supplies all
 * behaviour.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    ///     Interaction logic for MeterSourcesGroupBoxView.xaml
    /// </summary>
    public partial class MeterSourcesGroupBoxView : GroupBox
    {
        public MeterSourcesGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
