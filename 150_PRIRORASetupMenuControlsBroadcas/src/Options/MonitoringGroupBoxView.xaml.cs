/*
 * Code-behind for a GroupBox that adds no logic of its own; its constructor only loads the
 * control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for MonitoringGroupBoxView.xaml
    /// </summary>
    public partial class MonitoringGroupBoxView : GroupBox
    {
        public MonitoringGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
