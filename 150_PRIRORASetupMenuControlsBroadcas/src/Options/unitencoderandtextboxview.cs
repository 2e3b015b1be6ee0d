/*
 * WPF user control whose constructor only builds the content declared in its markup.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    using System.Windows;

    public partial class UnitEncoderAndTextBoxView : System.Windows.Controls.UserControl
    {
        public UnitEncoderAndTextBoxView()
        {
            this.InitializeComponent();
        }
    }
}
