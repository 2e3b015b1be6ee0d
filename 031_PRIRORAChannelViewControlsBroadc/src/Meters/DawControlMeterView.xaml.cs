/*
 * Code-behind for a meter user control whose constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.Meters
{
    /// <summary>
    /// Interaction logic for DawControlMeterView.xaml
    /// </summary>
    public partial class DawControlMeterView : UserControl
    {
        public DawControlMeterView()
        {
            InitializeComponent();
        }
    }
}
