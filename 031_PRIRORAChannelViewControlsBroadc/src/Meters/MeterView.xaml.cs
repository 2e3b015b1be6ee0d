/*
 * Code-behind for the meter user control; construction only builds the XAML-declared visual tree
 * through InitializeComponent and adds nothing else.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.Meters
{
    /// <summary>
    /// Interaction logic for MeterView.xaml
    /// </summary>
    public partial class MeterView : UserControl
    {
        #region Construction / Destruction

        public MeterView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
