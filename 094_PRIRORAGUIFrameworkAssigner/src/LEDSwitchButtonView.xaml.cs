/*
 * Gives ButtonView a look defined in XAML and keeps its ButtonStyle, Checked and AllowEnabling
 * properties.
 */
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class LedSwitchButtonView : ButtonView
    {
        public LedSwitchButtonView()
        {
            InitializeComponent();
        }
    }
}
