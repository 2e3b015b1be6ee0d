/*
 * Code-behind for a GroupBox with one touch-event handler that marks the event handled when a
 * process-wide flag asks for it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for QuerySetupGroupBoxView.xaml
    /// </summary>
    public partial class QuerySetupGroupBoxView : GroupBox
    {
        public QuerySetupGroupBoxView()
        {
            InitializeComponent();
        }

        private void EventSetter_OnHandler(object sender, TouchEventArgs e)
        {
            // Marking the event handled stops it from routing further; otherwise it continues
            // unchanged.
            if (ProcessUtil.ShouldHandleTouchEvents) e.Handled = true;
        }
    }
}
