/*
 * Code-behind for a compressor meter user control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Interaction logic for SmallScreenCompressorMeter.xaml
    /// </summary>
    public partial class SmallScreenCompressorMeter : UserControl
    {
        public SmallScreenCompressorMeter()
        {
            InitializeComponent();
        }
    }
}
