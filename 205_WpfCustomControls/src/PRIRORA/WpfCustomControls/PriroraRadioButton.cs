using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' radio button: a <see cref="RadioButton"/> that the menus' styles target by type (150's path
    /// format selectors).
    /// </summary>
    public class PriroraRadioButton : RadioButton
    {
    }
}
