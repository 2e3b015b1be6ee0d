/*
 * Code-behind for a ContentControl whose content comes from its XAML; the constructor only loads
 * that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
    /// <summary>
    /// Interaction logic for InsertInfoView.xaml
    /// </summary>
    public partial class InsertInfoView : ContentControl
    {
        public InsertInfoView()
        {
            // Without this call the XAML-defined content is never built and the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
