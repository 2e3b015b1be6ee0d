/*
 * WPF user control whose code-behind just builds its XAML content in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class EffectTypeDspUsageView : UserControl
    {
        public EffectTypeDspUsageView()
        {
            this.InitializeComponent();
        }
    }
}
