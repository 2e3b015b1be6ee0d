/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent, building
 * the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for FocusChannelOutputParamView.xaml
    /// </summary>
    public partial class FocusChannelOutputParamView : UserControl
    {
        public FocusChannelOutputParamView()
        {
            this.InitializeComponent();
        }
    }
}
