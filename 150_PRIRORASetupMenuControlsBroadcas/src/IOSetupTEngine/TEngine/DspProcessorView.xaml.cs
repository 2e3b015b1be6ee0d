/*
 * Code-behind for a WPF user control; its constructor just builds the visual content declared in
 * the matching XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.TEngine
{
    /// <summary>
    /// Interaction logic for DspProcessorView.xaml
    /// </summary>
    public partial class DspProcessorView : UserControl
    {
        public DspProcessorView()
        {
            InitializeComponent();
        }
    }
}
