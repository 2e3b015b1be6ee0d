/*
 * Code-behind for a user control whose only logic is the constructor loading its XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for StereoIdentGeneratorControl.xaml
    /// </summary>
    public partial class StereoIdentGeneratorControl : UserControl
    {
        public StereoIdentGeneratorControl()
        {
            InitializeComponent();
        }
    }
}
