using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' context menu: a <see cref="ContextMenu"/> that the menus' styles target by type. Its owners
    /// open and close it themselves and pick its items on click or touch up.
    /// </summary>
    public class TouchContextMenu : ContextMenu
    {
    }
}
