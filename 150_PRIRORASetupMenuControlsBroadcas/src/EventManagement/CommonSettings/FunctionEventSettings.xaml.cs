/*
 * Code-behind for a function picker whose DataContext is an IFunctionEventModuleSettings. A menu
 * button builds a touch context menu from the module's function tree, marks the current function
 * as selected and opens it. Picking a node with children opens a nested submenu beside it, while
 * picking a leaf sends that node to the module and closes every menu opened so far, which are
 * tracked on a stack. The regular text box maps the typed display number to an action regular
 * through the path number viewer and sends it, and RefreshRegularFromDataContext writes the
 * display value back under a loading flag so that write is not sent again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Events;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings
{
    /// <summary>
    /// Interaction logic for a user control to show the manager with the function selections and parameters.
    /// Used both with the Assigner Function and the event modules events.
    /// </summary>
    public partial class FunctionEventSettings
    {
        /// <summary>
        /// True only while RefreshRegularFromDataContext writes the text box, so
        /// RegularTextBox_OnTextChanged ignores the change that write causes instead of sending it
        /// back to the module.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Bindable caption for the ignore-regular button, defaulting to "Ignore Regular" when
        /// nothing sets it.
        /// </summary>
        public static readonly DependencyProperty IgnoreRegularLabelProperty =
            DependencyProperty.Register(
                "IgnoreRegularLabel",
                typeof(string),
                typeof(FunctionEventSettings),
                new PropertyMetadata("Ignore Regular")
            );

        public string IgnoreRegularLabel
        {
            get { return (string)GetValue(IgnoreRegularLabelProperty); }
            set { SetValue(IgnoreRegularLabelProperty, value); }
        }

        /// <summary>
        /// Holds every menu passed to OpenContextMenu, top-level and submenus alike, in the order
        /// opened. Entries leave only in EnsureMenusClosed, so menus closed another way stay here
        /// until the next leaf pick.
        /// </summary>
        private readonly Stack<ContextMenu> _openMenus = new Stack<ContextMenu>();

        public FunctionEventSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when a button's menu closes on its own, and detaches it from its button so the next
        /// click builds a new menu with a fresh function list.
        /// </summary>
        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            var menu = sender as ContextMenu;
            var button = menu?.PlacementTarget as FrameworkElement;

            if (button != null)
            {
                RemoveContextMenuAndHandler(button);
            }           
        }

        /// <summary>
        /// Opening to the right of the target lets each submenu cascade beside the item that opened
        /// it.
        /// </summary>
        private void OpenContextMenu(ContextMenu menu, UIElement placementTarget)
        {
            menu.PlacementTarget = placementTarget;
            menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
            _openMenus.Push(menu);
            menu.IsOpen = true;
        }

        /// <summary>
        /// A new menu is built on every call from AssembleFunctionsMenu; without a settings module
        /// as DataContext the button is left with no menu.
        /// </summary>
        private void AssignContextMenu(FrameworkElement button)
        {
            PriroraAssert.Assert(button != null);

            var settingsModule = DataContext as IFunctionEventModuleSettings;
            if (settingsModule == null)
            {
                return;
            }

            button.ContextMenu = new TouchContextMenu
            {
                DataContext = settingsModule.AssembleFunctionsMenu()
            };

            // Hooking Closed ties the menu's lifetime to one open cycle, since closing it removes
            // it from the button.
            if (button.ContextMenu != null)
            {
                button.ContextMenu.Closed += ContextMenu_OnClosed;
            }
        }

        private void RemoveContextMenuAndHandler(FrameworkElement button)
        {
            PriroraAssert.Assert(button != null);
            PriroraAssert.Assert(button.ContextMenu != null);

            // The handler is removed before IsOpen is cleared, so the Closed event raised by
            // closing does not call back into this method.
            button.ContextMenu.Closed -= ContextMenu_OnClosed;
            button.ContextMenu.IsOpen = false;
            button.ContextMenu = null;
        }

        /// <summary>
        /// Acts as a toggle: a click with no menu builds and opens one, and a click while it is
        /// open closes and discards it.
        /// </summary>
        private void MenuButton_Click(object sender, RoutedEventArgs e)
        {
            var settingsModule = DataContext as IFunctionEventModuleSettings;
            if (settingsModule == null)
            {
                return;
            }

            var button = sender as PriroraButton;
            if (button == null)
            {
                return;
            }

            //check whether there is an existing menu, create one if not
            //if there is one and it is open, close it and be done with it
            if (button.ContextMenu == null)
            {
                AssignContextMenu(button);
            }
            else if (button.ContextMenu.IsOpen)
            {
                RemoveContextMenuAndHandler(button);
                return;
            }

            //there could still be no menu if the functionlist could not be created
            PriroraAssert.Assert(button.ContextMenu != null);

            //set the IsSelected properties
            var functionList = button.ContextMenu.DataContext as IEnumerable<MenuListNode>;
            if (functionList != null)
            {
                // Every root node has its old selections cleared, but the search for the current
                // FunctionId stops at the first node that finds it, so at most one node is marked.
                bool foundSelWin = false;
                foreach (var functionMenuListNode in functionList)
                {
                    functionMenuListNode.RemoveSelections();
                    if (!foundSelWin)
                    {
                        foundSelWin |= functionMenuListNode.FindAndSelectFunction(settingsModule.FunctionId);
                    }
                }
            }

            //and now open the menu
            OpenContextMenu(button.ContextMenu, button);
        }

        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            CopyOptions(sender);
        }

        /// <summary>
        /// The touch path acts only when ProcessUtil.ShouldHandleTouchEvents is true; clicks always
        /// reach CopyOptions.
        /// </summary>
        private void MenuItem_OnTouchUp(object sender, RoutedEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
                return;

            CopyOptions(sender);
        }

        private void CopyOptions(object sender)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null) return;

            // Both casts read the same DataContext; functionMenuListNode is null unless the node
            // is a FunctionMenuListNode, and it is the value sent to the module on a leaf pick.
            var menuListNode = menuItem.DataContext as MenuListNode;
            var functionMenuListNode = menuItem.DataContext as FunctionMenuListNode;
            if (menuListNode == null)
            {
                return;
            }

            //if this function has child nodes, i.e. is not another function, open its submenu
            if (menuListNode.HasSubMenu)
            {
                // StaysOpenOnClick keeps the parent menu up while the child menu, bound to this
                // node's children, opens beside the item and joins the open-menu stack.
                menuItem.StaysOpenOnClick = true;
                menuItem.ContextMenu = new TouchContextMenu();
                var subMenu = menuItem.ContextMenu;

                subMenu.DataContext = menuListNode.ReadOnlyChildren;
                OpenContextMenu(subMenu, menuItem);
                menuItem.IsSubmenuOpen = true;
                subMenu.StaysOpen = false;
            }
            else
            {
                var settingsModule = DataContext as IFunctionEventModuleSettings;
                if (settingsModule != null)
                {
                    // A leaf was picked, so the module receives the new function before the node
                    // is marked selected and all menus are closed.
                    settingsModule.SendNewSettingsFromMenuNode(functionMenuListNode);

                    //Set selection for the selected button
                    menuListNode.IsSelected = true;

                    //close all
                    EnsureMenusClosed();
                }
            }
        }

        private void EnsureMenusClosed()
        {
            // Popping closes menus in reverse order of opening, deepest submenu first, and leaves
            // the stack empty.
            while (_openMenus.Count > 0)
            {
                var contextMenu = _openMenus.Pop();
                if (contextMenu != null)
                {
                    contextMenu.IsOpen = false;
                }
            }
        }

        private void IgnoreRegularButton_OnClick(object sender, RoutedEventArgs e)
        {
            var settingsModule = DataContext as IFunctionEventModuleSettings;

            if (settingsModule != null)
            {
                settingsModule.SendNewSettingsFromTogglingIgnoreRegular();
            }
        }

        private void RegularTextBox_OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_isLoading)
            {
                return;
            }

            var settingsModule = DataContext as IFunctionEventModuleSettings;
            var numBox = sender as PriroraTextBox;

            // Text that does not parse, such as "-" or an empty box, becomes -1 and sends nothing.
            // For example, typing "12" gives 12, which the viewer then maps to an action regular.
            int displayedRegular = numBox != null && int.TryParse(numBox.Text, out var parsedRegular) ? parsedRegular : -1;
            if (settingsModule != null && displayedRegular >= 0)
            {
                // When the viewer has no action regular for the typed number, the box is reset to
                // the module's current regular instead of sending.
                int? actionRegular = PathNumMapViewer.TheViewer.GetRegular(settingsModule.FunctionId.Regularity, displayedRegular);
                if (actionRegular != null)
                {
                    settingsModule.SendNewSettingsFromNewRegular((int)actionRegular);
                }
                else
                {
                    RefreshRegularFromDataContext(settingsModule.FunctionId);
                }
            }
        }

        /// <summary>
        /// synchronise the text box with the passed
        /// function which contains the new regular
        /// This function is also called by our parent function event settings controls,
        /// i.e. the UI.Individual control
        /// </summary>
        /// <param name="functionId"></param>
        public void RefreshRegularFromDataContext(NetworkFunctionId functionId)
        {
            // A null functionId leaves the text box and validation rule unchanged.
            if (functionId != null)
            {
                _isLoading = true;

                // The validation rule takes the function's regularity before the text is written,
                // so the new text is checked against it.
                RegularityRegularValidationRule.Regularity = functionId.Regularity;
                int displayRegular = PathNumMapViewer.TheViewer.GetDisplayNumber(functionId.Regularity, functionId.Regular);
                // A display number of -1 is shown as "-"; _isLoading keeps the resulting
                // TextChanged from sending anything.
                RegularTextBox.Text = displayRegular == -1 ? "-" : displayRegular.ToString();

                _isLoading = false;
            }
        }
    }
}
