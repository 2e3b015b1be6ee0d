/*
 * WPF user control with no logic of its own; its content comes from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.StatusStrip.Controls
{
    /// <summary>
    /// CompatibilityModeIconsView.xaml の相互作用ロジック
    /// </summary>
    public partial class CompatibilityModeIconsView : UserControl
    {
        public CompatibilityModeIconsView()
        {
            // Loads that markup; named elements exist only after this call returns.
            InitializeComponent();
        }
    }
}
