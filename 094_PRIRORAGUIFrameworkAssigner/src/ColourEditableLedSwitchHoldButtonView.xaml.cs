/*
 * Code-behind whose constructor only loads the XAML-defined content of the colour-editable LED
 * switch hold button view.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ColourEditableLedSwitchHoldButtonView.xaml
    /// </summary>
    public partial class ColourEditableLedSwitchHoldButtonView
    {
        public ColourEditableLedSwitchHoldButtonView()
        {
            InitializeComponent();
        }
    }
}
