/*
 * WPF user control whose constructor only loads the visual content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;


namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    public partial class OverallDspUsageView : UserControl
    {
        public OverallDspUsageView()
        {
            this.InitializeComponent();
        }
    }
}
