using System.Windows.Controls.Primitives;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The pop-up that an app menu window shows over itself (a tag creation box, a source selection list, a cell
    /// editor): a <see cref="Popup"/> that the menus' views derive from and their styles target by type.
    /// </summary>
    public class AppMenuWindowPopup : Popup
    {
    }
}
