/*
 * Builds a content control whose visual content is defined in its accompanying XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for FocusChannelFaderView.xaml
    /// </summary>
    public partial class FocusChannelFaderView : ContentControl
    {
        public FocusChannelFaderView()
        {
            // Loads the XAML-defined content; without this call the control renders nothing.
            this.InitializeComponent();
        }
    }
}
