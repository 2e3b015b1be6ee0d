using System.Collections.Generic;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' context menu: a <see cref="ContextMenu"/> that the menus' styles target by type. Its owners
    /// open and close it themselves and pick its items on click or touch up.
    /// </summary>
    public class TouchContextMenu : ContextMenu
    {
        /// <summary>The submenus opened from this (root) menu's items, closed with it.</summary>
        private readonly List<ContextMenu> subMenus = new List<ContextMenu>();

        /// <summary>
        /// Registers a submenu opened from one of this menu's items (066's RackSlotView, 150's menus), so that
        /// <see cref="Close"/> closes it too.
        /// </summary>
        public void AddSubMenu(ContextMenu subMenu)
        {
            if (subMenu != null && !subMenus.Contains(subMenu))
            {
                subMenus.Add(subMenu);
            }
        }

        /// <summary>
        /// Closes the registered submenus, the last registered first, then this menu, and forgets the submenus.
        /// </summary>
        public void Close()
        {
            for (var i = subMenus.Count - 1; i >= 0; i--)
            {
                subMenus[i].IsOpen = false;
            }

            subMenus.Clear();
            IsOpen = false;
        }
    }
}
