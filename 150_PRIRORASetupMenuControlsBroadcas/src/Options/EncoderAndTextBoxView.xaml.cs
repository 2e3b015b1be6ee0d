/*
 * WPF user control code-behind whose constructor only loads the layout from its paired XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class EncoderAndTextBoxView : UserControl
    {
        public EncoderAndTextBoxView()
        {
            this.InitializeComponent();
        }
    }
}
