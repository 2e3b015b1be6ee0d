/*
 * WPF user control whose constructor does nothing beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class EffectIconView : UserControl
    {
        public EffectIconView()
        {
            this.InitializeComponent();
        }
    }
}
