/*
 * WPF user control code-behind; the constructor just builds the panel from its XAML markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class PanFolddownParameterPanel : UserControl
    {
        public PanFolddownParameterPanel()
        {
            InitializeComponent();
        }
    }
}
