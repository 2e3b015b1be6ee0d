using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A button that opens its <see cref="FrameworkElement.ContextMenu"/> beside itself when clicked and stays
    /// <see cref="PriroraButton.Checked"/> while the menu is open. A derived button's menu hooks its Closed event to
    /// <see cref="ContextMenu_OnClosed"/> and its items' Click and TouchUp to <see cref="ContextMenuItem_OnClick"/>
    /// and <see cref="ContextMenuItem_OnTouchUp"/>; the item picked goes to <see cref="SelectValueFromMenuItem"/>
    /// and the menu closes.
    /// </summary>
    public class PriroraContextMenuButton : PriroraButton
    {
        /// <summary>
        /// Takes the value that the picked menu item stands for; a button whose items act by themselves (their
        /// commands) takes nothing.
        /// </summary>
        protected virtual void SelectValueFromMenuItem(MenuItem menuItem)
        {
        }

        protected override void OnClick()
        {
            base.OnClick();

            var menu = ContextMenu;
            if (menu == null)
            {
                return;
            }

            menu.PlacementTarget = this;
            // A menu given its own placement callback is placed by it.
            if (menu.CustomPopupPlacementCallback != null)
            {
                menu.Placement = PlacementMode.Custom;
            }
            menu.IsOpen = true;
            Checked = true;
        }

        protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            Checked = false;
        }

        protected void ContextMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            PickMenuItem(sender as MenuItem);
        }

        /// <summary>
        /// A touch picks the item at once; marking it handled keeps the touch from coming back as a mouse click.
        /// </summary>
        protected void ContextMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            PickMenuItem(sender as MenuItem);
            e.Handled = true;
        }

        private void PickMenuItem(MenuItem menuItem)
        {
            if (menuItem == null)
            {
                return;
            }

            SelectValueFromMenuItem(menuItem);

            if (ContextMenu != null)
            {
                ContextMenu.IsOpen = false;
            }
        }
    }
}
