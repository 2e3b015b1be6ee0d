using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' drop-down list: a <see cref="ComboBox"/> that the menus' styles target by type (the setup menu's
    /// engine IO page, 150).
    /// </summary>
    public class PriroraComboBox : ComboBox
    {
    }
}
