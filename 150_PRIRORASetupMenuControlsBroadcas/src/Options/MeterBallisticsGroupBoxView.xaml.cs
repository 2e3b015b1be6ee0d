/*
 * Code-behind for the meter ballistics group box; it only loads its XAML, and all behaviour comes
 * from that markup and its bindings.
 */
using System.Windows.Controls;
using JetBrains.Annotations;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    ///     Interaction logic for MeterBallisticsGroupBoxView.xaml
    /// </summary>
    [UsedImplicitly]
    public partial class MeterBallisticsGroupBoxView : GroupBox
    {
        public MeterBallisticsGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
