/*
 * WPF user control with no logic of its own; InitializeComponent builds its content from the
 * paired markup.
 */
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    using System.Windows;
    using PRIRORA.SetupMenu.ViewModels.Broadcast;

    public partial class UnitBrightnessView : System.Windows.Controls.UserControl
    {
        public UnitBrightnessView()
        {
            this.InitializeComponent();
        }
    }
}
