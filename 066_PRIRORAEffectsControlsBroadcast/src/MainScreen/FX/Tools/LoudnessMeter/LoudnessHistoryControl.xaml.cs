/*
 * Code-behind for a user control whose only logic is the constructor loading its XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools.LoudnessMeter
{
    /// <summary>
    /// Interaction logic for LoudnessHistoryControl.xaml
    /// </summary>
    public partial class LoudnessHistoryControl : UserControl
    {
        public LoudnessHistoryControl()
        {
            InitializeComponent();
        }
    }
}
