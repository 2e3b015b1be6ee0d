/*
 * Code-behind for the inactivity timeouts group box; it only loads its XAML, and all behaviour
 * comes from that markup and its bindings.
 */
using System.Windows.Controls;
using JetBrains.Annotations;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    ///     Interaction logic for InactivityTimeoutsGroupBoxView.xaml
    /// </summary>
    [UsedImplicitly]
    public partial class InactivityTimeoutsGroupBoxView : GroupBox
    {
        public InactivityTimeoutsGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
