/*
 * Code-behind that only loads the XAML-defined content of the colour-editable LED switch button
 * view.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Interaction logic for ColourEditableLedSwitchButtonViewModel.
    /// </summary>
    public partial class ColourEditableLedSwitchButtonView
    {
        public ColourEditableLedSwitchButtonView()
        {
            InitializeComponent();
        }
    }
}
