/*
 * Code-behind that only loads the lower context display's XAML.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public partial class LowerContextDisplayView
    {
        public LowerContextDisplayView()
        {
            InitializeComponent();
        }
    }
}
