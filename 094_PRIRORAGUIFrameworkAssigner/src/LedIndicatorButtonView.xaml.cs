/*
 * Code-behind whose only member is a constructor that loads the view's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class LedIndicatorButtonView
    {
        public LedIndicatorButtonView()
        {
            this.InitializeComponent();
        }
    }
}
