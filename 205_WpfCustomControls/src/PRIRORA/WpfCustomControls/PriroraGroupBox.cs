using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' group box: a <see cref="GroupBox"/> that the menus' styles target by type (the setup menu's IO
    /// pages, 150).
    /// </summary>
    public class PriroraGroupBox : GroupBox
    {
    }
}
