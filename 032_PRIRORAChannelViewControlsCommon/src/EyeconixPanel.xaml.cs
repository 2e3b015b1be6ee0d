/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class EyeconixPanel : UserControl
    {
        public EyeconixPanel()
        {
            InitializeComponent();
        }
    }
}
