/*
 * Code-behind for a meter user control that holds no logic beyond loading its XAML layout when it
 * is constructed.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.Meters
{
    /// <summary>
    /// Interaction logic for NormalOrDawMeterView.xaml
    /// </summary>
    public partial class NormalOrDawMeterView : UserControl
    {
        public NormalOrDawMeterView()
        {
            InitializeComponent();
        }
    }
}
