using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' check box: a <see cref="CheckBox"/> that the menus' styles target by type.
    /// </summary>
    public class PriroraCheckBox : CheckBox
    {
    }
}
