/*
 * Code-behind for a WPF user control defined wholly in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Tools
{
    /// <summary>
    /// Interaction logic for FftAnalyserControl.xaml
    /// </summary>
    public partial class FftAnalyserControl : UserControl
    {
        public FftAnalyserControl()
        {
            // Loads the XAML content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
