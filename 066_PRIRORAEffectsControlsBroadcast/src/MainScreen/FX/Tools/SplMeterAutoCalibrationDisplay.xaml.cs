/*
 * Code-behind for a user control with no logic of its own beyond the constructor loading its
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for SplMeterAutoCalibrationDisplay.xaml
    /// </summary>
    public partial class SplMeterAutoCalibrationDisplay : UserControl
    {
        public SplMeterAutoCalibrationDisplay()
        {
            InitializeComponent();
        }
    }
}
