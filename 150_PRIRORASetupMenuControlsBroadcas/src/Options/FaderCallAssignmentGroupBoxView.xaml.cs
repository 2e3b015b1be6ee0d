/*
 * WPF GroupBox code-behind with no logic beyond calling InitializeComponent in its constructor.
 */
using System.Windows;
using System.Windows.Controls;
// ReSharper disable CheckNamespace
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class FaderCallAssignmentGroupBoxView : GroupBox
    {
        public FaderCallAssignmentGroupBoxView() 
        {
             InitializeComponent();
        }
    }
}
