/*
 * Drives a rack slot's effect-choice context menu, which the arrow button opens and closes.
 * Arrow_Click clears earlier selections, marks the node that matches the slot's current effect,
 * and then toggles the menu. A menu item is activated only when the press and the release land on
 * the same item, for mouse input and, when it is enabled, touch input; pressedMenuItem carries the
 * pressed item from the press handler to the release handler. Activating a node that has children
 * opens a nested TouchContextMenu. Activating a leaf asks the slot's FxSlotViewModel to use that
 * effect, closes the menu and records the choice.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.DisplayUtils;
using PRIRORA.Effects.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen
{
    /// <summary>
    /// Interaction logic for RackSlotView.xaml
    /// </summary>
    public partial class RackSlotView
    {
        /// <summary>
        /// Holds the item that got the latest mouse or touch press. It is reset after every click
        /// or touch-up, so a stale press can't activate anything later.
        /// </summary>
        private object pressedMenuItem;

        /// <summary>
        /// Defaults to true, and while it is true, opening the arrow menu first sends a press
        /// through the slot's FxSlotSelectViewModel.
        /// </summary>
        public static readonly DependencyProperty IsGenericSlotProperty = DependencyProperty.Register(
            "IsGenericSlot", typeof (bool), typeof (RackSlotView), new UIPropertyMetadata(true));

        public bool IsGenericSlot
        {
            get { return (bool) GetValue(IsGenericSlotProperty); }
            set { SetValue(IsGenericSlotProperty, value); }
        }

        public RackSlotView()
        {
            InitializeComponent();
        }

        private void Arrow_Click(object sender, RoutedEventArgs e)
        {
            // The handler does nothing when the arrow has no menu or when DataContext is not an
            // FxSlotViewModel.
            if (arrow.ContextMenu == null)
            {
                return;
            }

            var slotVm = DataContext as FxSlotViewModel;

            if (slotVm == null)
            {
                return;
            }

            if (IsGenericSlot)
            {
                slotVm.FxSlotSelectViewModel.SendPress();
            }

            //Select the Effect that BTN is associated with...
            RackEffect rackEffect = slotVm.FxDisplayViewModel.RackEffectType;

            ChannelModes channelMode = rackEffect.ChannelMode;
            EffectsRackType rackType = rackEffect.RackType;
            // If the menu's DataContext is not this collection, no selection is made, but the menu
            // still toggles below.
            var rawList = arrow.ContextMenu.DataContext as ObservableCollection<EffectsMenuListNode>;
            if (rawList != null)
            {
                bool found = false;
                // Every top-level node has its selections cleared, even after a match has been
                // found. Only the search stops at the first hit, so at most one path stays
                // selected.
                foreach (EffectsMenuListNode menuListNode in rawList)
                {
                    menuListNode.RemoveSelections();
                    if (found)
                    {
                        continue;
                    }
                    found |= SelectMatchingNode(menuListNode,channelMode,rackType);
                }
            }
            arrow.ContextMenu.PlacementTarget = arrow;
            arrow.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            // This toggles the menu, so clicking the arrow while the menu is open closes it.
            arrow.ContextMenu.IsOpen = !arrow.ContextMenu.IsOpen;
        }

        /// <summary>
        /// Depth-first search that stops at the first match. A channel-mode group whose mode
        /// differs is skipped with all its children. For EffectsRackNone, the first mode group reached is
        /// selected itself and nothing below it.
        /// </summary>
        private bool SelectMatchingNode(EffectsMenuListNode node, ChannelModes channelMode,EffectsRackType rackType)
        {
            if(node == null)
            { return false; }
            var modeContainer = node.ItemContainer as ChannelModeMenuItemContainer;
            if (modeContainer != null)
            {
                if (rackType == EffectsRackType.EffectsRackNone)
                {
                    node.IsSelected = true;
                    return true;
                }
                if (modeContainer.Mode != channelMode) return false;
            }
            // A leaf matches only when both the channel mode and the rack type are equal.
            // SelectAncestors then also marks each node on the path above it.
            if(node.ItemContainer is EffectTypeMenuItemContainer && node.Effect.ChannelMode == channelMode && node.Effect.RackType == rackType )
            {
                node.IsSelected = true;
                node.SelectAncestors();
                return true;
            }
            if (node.HasSubMenu)
            {
                foreach (var child in node.ReadOnlyChildren.Cast<EffectsMenuListNode>())
                {
                    if (SelectMatchingNode(child, channelMode, rackType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void MenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // The Click handler later compares its sender with this value.
            pressedMenuItem = sender;
        }

        private void MenuItem_OnTouchDown(object sender, RoutedEventArgs e)
        {
            // When touch handling is off, touch presses are ignored, so only mouse presses are
            // recorded.
            if (!ProcessUtil.ShouldHandleTouchEvents) return;
            pressedMenuItem = sender;
        }

        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // If a press starts on one item and is released over another, nothing is activated.
            // The pressed item is cleared either way.
            if (pressedMenuItem != null && pressedMenuItem.Equals(sender))
            {
                ActivateMenuItem(sender);
            }

            pressedMenuItem = null;
        }

        private void MenuItem_OnTouchUp(object sender, RoutedEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents) return;
            // This follows the same rule as MenuItem_OnClick, applied to touch release.
            if (pressedMenuItem != null && pressedMenuItem.Equals(sender))
            {
                ActivateMenuItem(sender);
            }

            pressedMenuItem = null;
        }

        private void ActivateMenuItem(object source)
        {
            var menuItem = source as MenuItem;
            var menuNode = menuItem?.DataContext as EffectsMenuListNode;
            if (menuNode == null) return;
            // A new submenu is built on every activation and bound to the node's children.
            // StaysOpen is false, so a click outside it closes it. It is also registered with the
            // root menu through AddSubMenu.
            if (menuNode.HasSubMenu)
            {
                var subMenu = new TouchContextMenu();
                menuItem.ContextMenu = subMenu;
                subMenu.DataContext = menuNode.ReadOnlyChildren;
                subMenu.PlacementTarget = menuItem;
                subMenu.Placement =
                    System.Windows.Controls.Primitives.PlacementMode.Right;
                subMenu.IsOpen = true;
                menuItem.IsSubmenuOpen = true;
                subMenu.StaysOpen = false;

                (arrow.ContextMenu as TouchContextMenu)?.AddSubMenu(subMenu);
            }
            else
            {
                // A leaf without an Effect is ignored.
                if (menuNode.Effect == null) return;
                FxSlotViewModel slotVm = DataContext as FxSlotViewModel;
                if (slotVm == null) return;
                // The effect is applied first, and then the root popup is closed.
                slotVm.RequestSetSelectedEffect(menuNode.Effect);
                var popup = arrow.ContextMenu as TouchContextMenu;
                if (popup != null)
                {
                    popup.Close();
                }
                else
                {
                    PriroraAssert.Assert(false,"Not a valid TouchContextMenu");
                }
                // EffectsRackNone choices are never added to the recent list.
                if (menuNode.Effect.RackType == EffectsRackType.EffectsRackNone) return;
                // Any other leaf is passed to the shared builder's recent list.
                EffectsMenuListBuilder.Instance.AddOrPromoteRecentItem(menuNode);
            }
        }

    }
}
