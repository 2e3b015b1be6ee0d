/*
 * Code-behind for a user control with no logic of its own beyond the constructor calling
 * InitializeComponent to load its XAML content.
 */
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for SplMeterSensitivityCalibrationDisplay.xaml
    /// </summary>
    public partial class SplMeterSensitivityCalibrationDisplay : UserControl
    {
        public SplMeterSensitivityCalibrationDisplay()
        {
            InitializeComponent();
        }
    }
}
