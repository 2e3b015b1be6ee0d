/*
 * Code-behind for a ContentControl whose content comes from its XAML; the constructor only loads
 * that markup.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
    /// <summary>
    /// Interaction logic for InsertRoutesInfoView.xaml
    /// </summary>
    public partial class InsertRoutesInfoView : ContentControl
    {
        public InsertRoutesInfoView()
        {
            // Without this call the XAML-defined content is never built and the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
