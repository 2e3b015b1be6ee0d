using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' context menu item: a <see cref="MenuItem"/> that the menus' styles target by type (the setup
    /// menu's IO pages, 150).
    /// </summary>
    public class PriroraMenuItem : MenuItem
    {
    }
}
