using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' text box: a <see cref="TextBox"/> that the menus' styles target by type.
    /// </summary>
    public class PriroraTextBox : TextBox
    {
    }
}
