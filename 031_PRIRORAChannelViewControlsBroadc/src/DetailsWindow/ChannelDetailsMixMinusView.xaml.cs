/*
 * Lets the user pick, from a button's touch context menu, which mix-minus bus acts as the backfeed
 * bus, or none. A click builds a menu tree from the buses whose output is valid, splits it with
 * FragmentNodeItems, puts a "None" entry first, attaches the shared TouchContextMenu to the button
 * and opens it. It then defers selecting the entry that matches the current backfeed value until
 * after layout. Picking an entry that has children opens a nested menu to its right. Picking a
 * leaf requests the new value on the RoutingViewModel and closes every menu on the open-menu
 * stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Channel;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    public partial class ChannelDetailsMixMinusView
    {
        /// <summary>
        /// Per-menu entry limit passed to FragmentNodeItems when the bus list is split into menus.
        /// </summary>
        private const int _entriesPerMenu = 12;

        private readonly TouchContextMenu _contextMenu;

        public ChannelDetailsMixMinusView()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                // Dont need to do this if in design mode, its done for initialising
                // TouchContextMenu doesnt get used in designer because BackfeedBusButton_OnClick doesnt run
                return;
            }
            // StaysOpen false lets a click outside close the menu, which raises Closed and
            // detaches it from the button.
            _contextMenu = new TouchContextMenu() { StaysOpen = false };
        }

        /// <summary>
        /// Sentinel that marks the "None" entry by reference; compared in HandleBackfeedBusMenuItem
        /// and SelectCurrentBackfeedBusMenuItem.
        /// </summary>
        private static readonly object s_backfeedContextNoneMenuListNodeParameter = new object();

        /// <summary>
        /// Only acts when sent by a PriroraButton with a RoutingViewModel DataContext; otherwise
        /// ignored.
        /// </summary>
        private void BackfeedBusButton_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as PriroraButton;
            var vm = DataContext as RoutingViewModel;

            if (button == null || vm == null)
                return;

            ShowBackfeedBusContextMenu(button, vm.MixMinusBuses.Buses);
        }

        private void BuildBackfeedBusContextMenu(ObservableCollection<MixMinusBusDetailsViewModel> buses)
        {
            var rootPrimaryMenu = new MenuListNode("Root", ""); // Root of the tree we are building
            foreach (var item in buses)
            {
                // Buses whose Name output is not Valid get no entry; each entry keeps its bus view
                // model in Parameter for use when it is picked.
                if (((AssignerControlViewModel)item.Name).OutputValid == OutputValidity.Valid)
                {
                    var tmp = new MenuListNode(item.Name.LabelDisplayText, "BF of " + item.BackfeedOwnerLabel.DisplayLabel) { Parameter = item };
                    rootPrimaryMenu.AddChild(tmp);
                }
            }
            // "None" is inserted after fragmenting, at index 0 of the returned root, so it is
            // always the first top-level entry.
            var extrasFragmentRoot = rootPrimaryMenu.FragmentNodeItems(null, _entriesPerMenu);
            extrasFragmentRoot.InsertChild(0, new MenuListNode("None", "") { Parameter = s_backfeedContextNoneMenuListNodeParameter });

            _contextMenu.DataContext = extrasFragmentRoot.ReadOnlyChildren;
            // Paired with the removal in CloseContextMenu, so each build adds exactly one handler
            // that the close then takes away.
            _contextMenu.Closed += BackfeedBusContextMenu_OnClosed;
        }

        private void CloseContextMenu(FrameworkElement element)
        {
            PriroraAssert.Assert(element != null);
            PriroraAssert.Assert(element.ContextMenu != null);

            // Unsubscribing before setting IsOpen false keeps the Closed event raised by that
            // close from re-entering this method.
            element.ContextMenu.Closed -= BackfeedBusContextMenu_OnClosed;
            element.ContextMenu.IsOpen = false;
            // Detaching the menu makes the next button click rebuild it from the current bus list.
            element.ContextMenu = null;
        }

        /// <summary>
        /// Holds the main menu and any nested menus in opening order, so CloseAllContextMenus
        /// closes the innermost first.
        /// </summary>
        private readonly Stack<ContextMenu> _openContextMenus = new Stack<ContextMenu>();
        private void OpenContextMenu(ContextMenu contextMenu, UIElement placementTarget)
        {
            contextMenu.PlacementTarget = placementTarget;
            contextMenu.Placement = PlacementMode.Right;
            _openContextMenus.Push(contextMenu);
            contextMenu.IsOpen = true;
        }


        private void BackfeedBusContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            var obj = (sender as ContextMenu);
            // Only the main menu has this handler, and its PlacementTarget is the button that owns
            // it.
            var rootPanel = obj != null ? obj.PlacementTarget as FrameworkElement : null;
            if (rootPanel != null)
                CloseContextMenu(rootPanel); // Ensure context menu is turned off
        }


        private void ShowBackfeedBusContextMenu(PriroraButton button, ObservableCollection<MixMinusBusDetailsViewModel> buses)
        {
            // A menu that is attached but closed is reopened as it is, without a rebuild.
            if (button.ContextMenu == null)
            {
                BuildBackfeedBusContextMenu(buses);
                button.ContextMenu = _contextMenu;
            }
            else if (button.ContextMenu.IsOpen)
            {
                // Turn context menu off
                CloseContextMenu(button);
                return;
            }

            PriroraAssert.Assert(button.ContextMenu != null);

            // Done after so that the binding to DataContext for the ContextMenu has completed already
            // BeginInvoke ensures it gets ran 'after' the drop down has been opened and laid out
            // v. important when there is 2 levels deep of menus
            Dispatcher.BeginInvoke((Action)(() => SelectCurrentBackfeedBusMenuItem(button)));

            OpenContextMenu(button.ContextMenu, button);
        }

        private void BackfeedBusMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            HandleBackfeedBusMenuItem(sender);
        }

        private void BackfeedBusMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (ProcessUtil.ShouldHandleTouchEvents == false)
                return;

            HandleBackfeedBusMenuItem(sender);
        }


        private void HandleBackfeedBusMenuItem(object sender)
        {
            // Items whose DataContext is not a MenuListNode are ignored.
            var mi = sender as MenuItem;
            MenuListNode tmpSubPrimaryMenu;
            if (mi == null || (tmpSubPrimaryMenu = mi.DataContext as MenuListNode) == null)
                return;

            if (tmpSubPrimaryMenu.HasSubMenu) // top level categories, parent menu
            {
                // Keeps the parent menu open while the nested menu is shown beside the clicked
                // item.
                mi.StaysOpenOnClick = true;
                var subMenu = new TouchContextMenu();
                mi.ContextMenu = subMenu;
                subMenu.DataContext = tmpSubPrimaryMenu.ReadOnlyChildren;
                OpenContextMenu(subMenu, mi);
                mi.IsSubmenuOpen = true;
                // Set after opening so that a click outside the nested menu closes it.
                subMenu.StaysOpen = false;
                return;
            }

            var dataContext = DataContext as RoutingViewModel;
            if (dataContext != null)
            {
                var mixMinusBusDetails = tmpSubPrimaryMenu.Parameter as MixMinusBusDetailsViewModel;
                if (mixMinusBusDetails != null)
                {
                    // A bus entry sets the backfeed to that bus number in StereoMono; the "None"
                    // entry below sets Undefined with 0.
                    dataContext.BackfeedBus.RequestSetValue(AssignerRegularity.StereoMono, mixMinusBusDetails.Number);
                    tmpSubPrimaryMenu.IsSelected = true;
                }
                else if (tmpSubPrimaryMenu.Parameter.Equals(s_backfeedContextNoneMenuListNodeParameter))
                {
                    dataContext.BackfeedBus.RequestSetValue(AssignerRegularity.Undefined, 0);
                    tmpSubPrimaryMenu.IsSelected = true;
                }
            }

            // Closing the main menu raises Closed, so the button's menu is detached and rebuilt on
            // the next click.
            CloseAllContextMenus(); // Close the context menu
        }

        private void CloseAllContextMenus()
        {
            // Close any opened context menus
            while (_openContextMenus.Count > 0)
            {
                var contextMenu = _openContextMenus.Pop();
                if (contextMenu != null)
                    contextMenu.IsOpen = false;
            }
        }

        private void SelectCurrentBackfeedBusMenuItem(PriroraButton button)
        {
            // The DataContext is the list of top-level nodes set in BuildBackfeedBusContextMenu.
            var portRoot = button.ContextMenu.DataContext as IEnumerable<MenuListNode>;
            var trail = (portRoot == null) ? null : portRoot.ToArray();
            if (trail != null)
            {
                bool found = false;
                int? noneIndex = null;
                for (int i = 0; i < trail.Length; i++)
                {
                    // Remove existing selections (new tree will make use of the same node(s) again)
                    trail[i].RemoveSelections();
                    if (!found)
                    {
                        // Once a match is found, the remaining top-level nodes only have their
                        // selections cleared. For a flat list [None, bus 5, bus 7] with a backfeed
                        // value of 7, the search selects bus 7. With a value of 0 and no bus
                        // numbered 0, it records noneIndex = 0.
                        found |= trail[i].FindAndSelectMenuItem(x =>
                        {
                            var mixMinusBusDetails = x.Parameter as MixMinusBusDetailsViewModel;
                            if (mixMinusBusDetails != null)
                            {
                                var routingViewModel = DataContext as RoutingViewModel;
                                if (routingViewModel != null && mixMinusBusDetails.Number == routingViewModel.BackfeedBus.RegularValue)
                                    return true;
                            }

                            // Records which top-level node holds the "None" entry, as the fallback
                            // if no bus matches.
                            if (x.Parameter == s_backfeedContextNoneMenuListNodeParameter)
                                noneIndex = i;

                            return false;
                        });
                    }
                }

                if (!found && noneIndex.HasValue)
                {
                    // nothing selected, so select "None" extra which has a set index
                    trail[noneIndex.Value].FindAndSelectMenuItem(x => true);
                }
            }
        }
    }
}
