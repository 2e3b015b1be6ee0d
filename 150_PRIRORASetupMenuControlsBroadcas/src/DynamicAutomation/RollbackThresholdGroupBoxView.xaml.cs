using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.DynamicAutomation
{
    /// <summary>
    /// Editor for Rollback Thresholds (Appears on Global Preset Screen and Dynamic Mix Bar Screen)
    /// </summary>
    public partial class RollbackThresholdGroupBoxView : GroupBox
    {
        /// <summary>
        /// Holds only XAML content; the editor is shared by two screens.
        /// </summary>
        public RollbackThresholdGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
