/*
 * Gives HoldButtonView a look defined in XAML, inheriting its style, short-press and AllowEnabling
 * settings.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class LedSwitchHoldButtonView : HoldButtonView
    {
        public LedSwitchHoldButtonView()
        {
            InitializeComponent();
        }
    }
}
