/*
 * Code-behind for a view whose layout comes entirely from its XAML; the constructor only loads
 * that markup.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    /// <summary>
    /// Interaction logic for AutomationStateButtonView.xaml
    /// </summary>
    public partial class AutomationStateButtonView
    {
        public AutomationStateButtonView()
        {
            InitializeComponent();
        }
    }
}
