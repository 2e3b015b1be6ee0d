/*
 * WPF user-control code-behind whose constructor only loads the control's XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{

    public partial class EffectDetailsAreaView : UserControl
    {
        public EffectDetailsAreaView()
        {
            this.InitializeComponent();
        }
    }
}
