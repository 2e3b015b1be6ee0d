using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' text label: a <see cref="TextBlock"/> that the menus' styles target by type; it shows its
    /// <see cref="TextBlock.Text"/> or the runs written inside it (the setup menu's IO pages, 150).
    /// </summary>
    public class PriroraLabel : TextBlock
    {
    }
}
