/*
 * Lets the user assign a soft key function through a cascading touch context menu on an arrow
 * button. Each arrow click builds a fresh menu from MenuListsManager's soft key tree and marks the
 * currently assigned function as selected. It also enables or disables the KVM items depending on
 * the key's group, then opens the menu to the right. A menu item acts only when the press and
 * release (mouse down and click, or touch down and up) land on the same item, which is tracked in
 * senderNodeMouseDown. A node with children opens a submenu; a leaf sends its function to the view
 * model and closes the root menu.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using MiscAssignerArgs = PRIRORA.NetworkTypes.MiscAssignerArgs;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for SelectFunctionView.xaml
    /// </summary>
    public partial class SelectFunctionView
    {
        public SelectFunctionView()
        {
            InitializeComponent();
        }

        private void Arrow_Click(object sender, RoutedEventArgs e)
        {
            // Without the expected view model there is nothing to preselect or assign, so the
            // click does nothing.
            SelectedFunctionViewModel vm = DataContext as SelectedFunctionViewModel;
            if (vm == null)
                return;
            
            PriroraButton arrow = sender as PriroraButton;
            if (arrow == null)
                return;

            // A click while the menu is open only closes it; any menu that is already closed is
            // removed before a new one is built.
            if (arrow.ContextMenu != null)
            {
                if (arrow.ContextMenu.IsOpen)
                {
                    DetachMenu(arrow);
                    return;
                }
                DetachMenu(arrow);
            }
            AttachSoftKeyMenu(arrow);

            
            // The tree arrives as the DataContext set in AttachSoftKeyMenu; if it is not a
            // sequence of MenuListNode, the menu opens without preselection.
            IEnumerable<MenuListNode> listNodes = arrow.ContextMenu.DataContext as IEnumerable<MenuListNode>;
            if (listNodes != null)
            {
                NetworkFunctionId id = vm.CurrentAssignedFunctionId;
                SoftKeyGroupId group = vm.Group;

                bool foundFunctionItem = false;
                
                foreach (var node in listNodes)
                {
                    // Every top-level node is cleared, but the search stops once one node reports
                    // a match, so only the first match is selected.
                    node.RemoveSelections();
                    if (!foundFunctionItem)
                        foundFunctionItem |= node.FindAndSelectFunction(id);

                    // The KVM branch is found by an exact match on its display text.
                    if (node.DisplayString.Equals("KVM Functions"))
                    {
                        // Keys in the KVM control, Ethernet-or-KVM mouse, mouse or mouse speed
                        // groups cannot pick KVM functions; every other group gets them enabled.
                        if (group == SoftKeyGroupId.KVMControlKeys ||
                            group == SoftKeyGroupId.EthernetOrKVMMouseControlKeys ||
                            group == SoftKeyGroupId.MouseControlKeys || group == SoftKeyGroupId.MouseSpeedControlKeys)
                        {
                            node.EnableMenuItemAtLowestLevel(false);
                        }
                        else
                        {
                            node.EnableMenuItemAtLowestLevel(true);
                        }
                    }
                }
            }
            OpenMenu(arrow.ContextMenu, arrow);
        }

        /// <summary>
        /// View click event when close context menu 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">eventargs</param>
        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // The sender is the closed menu, and its placement target is the arrow set in
            // OpenMenu.
            FrameworkElement fe = (sender as ContextMenu)?.PlacementTarget as FrameworkElement;
            if (fe != null)
            {
                DetachMenu(fe);
            }
        }

        /// <summary>
        /// Gives the element a new context menu holding the soft key function menu
        /// </summary>
        /// <param name="element">Current arrow ui element</param>
        private void AttachSoftKeyMenu(FrameworkElement element)
        {
            TouchContextMenu tempMenu = new TouchContextMenu();
            tempMenu.DataContext = Singleton<MenuListsManager>.Instance.AssembleSoftKeyMenu();

            element.ContextMenu = tempMenu;
            // This subscription is removed again in DetachMenu and in ProcessMenuItem.
            element.ContextMenu.Closed += ContextMenu_OnClosed;
        }

        /// <summary>
        /// Closes the arrow button's menu and removes the element's context menu
        /// </summary>
        /// <param name="element">Current arrow ui element</param>
        private void DetachMenu(FrameworkElement element)
        {
            // This closes the menu currently on ArrowButton, then clears the given element's menu.
            // It asserts when that menu is not a TouchContextMenu, including when it is null.
            TouchContextMenu tempMenu = ArrowButton.ContextMenu as TouchContextMenu;
            if (tempMenu != null)
            {
                tempMenu.Close();
                tempMenu.Closed -= ContextMenu_OnClosed;
            }
            else
            {
                PriroraAssert.Assert(false, "Not a valid TouchContextMenu");
            }
            element.ContextMenu = null;
            
        }

        /// <summary>
        /// Opens the menu to the right of the target
        /// </summary>
        /// <param name="menu">arrow context menu</param>
        /// <param name="target">arrow place</param>
        private void OpenMenu(ContextMenu menu, UIElement target)
        {
            // Placement is set on every call, so the same helper serves both the root menu and
            // submenus.
            menu.PlacementTarget = target;
            menu.Placement = PlacementMode.Right;
            menu.IsOpen = true;
        }

        /// <summary>
        /// Holds the item that received the last press; a release acts only on this same item, and
        /// the field is cleared after every release.
        /// </summary>
        private object senderNodeMouseDown;

        private void Menu_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            senderNodeMouseDown = sender;
        }

        private void Menu_OnTouchDown(object sender, RoutedEventArgs e)
        {
            // Touch presses are recorded only when touch events are handled; otherwise only mouse
            // presses count.
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                senderNodeMouseDown = sender;
            }
        }

        private void Menu_OnClick(object sender, RoutedEventArgs e)
        {
            // For example, pressing item A and releasing over B gives B's Click a stored A, so
            // nothing is processed and the field resets.
            if (senderNodeMouseDown != null && senderNodeMouseDown.Equals(sender))
            {
                ProcessMenuItem(sender);            
            }
            senderNodeMouseDown = null;
        }

        private void Menu_OnTouchUp(object sender, RoutedEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents)
            {
                if (senderNodeMouseDown != null && senderNodeMouseDown.Equals(sender))
                {
                    ProcessMenuItem(sender);
                }
                senderNodeMouseDown = null;
            }
        }

        /// <summary>
        /// Opens the sub menu of the chosen node, or assigns its function when it has none
        /// </summary>
        /// <param name="sender">Mouse operation node</param>
        private void ProcessMenuItem(object sender)
        {
            var clickSender = sender as MenuItem;
            if (clickSender == null)
                return;

            MenuListNode nodeSelected = clickSender.DataContext as MenuListNode;
            // This is non-null only for function leaf nodes and supplies the function item to
            // assign.
            FunctionMenuListNode node = clickSender.DataContext as FunctionMenuListNode;

            if (nodeSelected == null)
                return;

            if (nodeSelected.HasSubMenu)
            {
                // The parent item stays open while its child menu is shown, and the child menu
                // binds to the node's children.
                clickSender.StaysOpenOnClick = true;
                ContextMenu tempMenu;
                clickSender.ContextMenu = tempMenu = new TouchContextMenu();
                tempMenu.DataContext = nodeSelected.ReadOnlyChildren;
                tempMenu.StaysOpen = false;

                OpenMenu(tempMenu, clickSender);
                // After opening, the submenu is registered with the root arrow menu.
                clickSender.IsSubmenuOpen = true;

                (ArrowButton.ContextMenu as TouchContextMenu)?.AddSubMenu(tempMenu);
            }
            else
            {
                SelectedFunctionViewModel vm = DataContext as SelectedFunctionViewModel;
                if (vm == null)
                    return;

                // A non-function leaf, or a function with an empty name, sends null to the view
                // model.
                MiscAssignerArgs.SoftKeyFunctionMenuItem funcItem = (node != null && (!string.IsNullOrEmpty(node.Item.Name)))
                    ? node.Item
                    : null;
                vm.RequestSwapFunctionMenuItem(funcItem);

                nodeSelected.IsSelected = true;

                // The root menu is closed and unsubscribed but stays on ArrowButton; the next
                // arrow click detaches it in either branch.
                TouchContextMenu tempMenu = ArrowButton.ContextMenu as TouchContextMenu;
                if (tempMenu != null)
                {
                    tempMenu.Close();
                    tempMenu.Closed -= ContextMenu_OnClosed;
                }
                else
                {
                    PriroraAssert.Assert(false, "Not a valid TouchContextMenu");
                }
            }
        }
    }
}
