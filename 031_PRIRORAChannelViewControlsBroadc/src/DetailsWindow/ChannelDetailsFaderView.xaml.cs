/*
 * Code-behind for a fader details view that turns button clicks and menu picks into requests on a
 * FaderViewModel taken from DataContext. Simple menus write the automix group, the AFL or PFL feed
 * point, or the mute lock straight to the view model. The fader open and close buttons build a
 * hierarchical menu from selectable event modules, attach it to the button while it is open, and
 * detach it on close. Every menu opened through CopyOptions is stacked in _contextMenus, so
 * picking a leaf entry can close all nested levels at once. The paging buttons forward to the VCA
 * and mute group pagers.
 */
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.TempestUtils;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    /// <summary>
    /// Interaction logic for ChannelDetailsFaderView.xaml
    /// </summary>
    public partial class ChannelDetailsFaderView
    {
        /// <summary>
        /// Holds the menus opened through CopyOptions, innermost on top; ListEmulator pops and
        /// closes them all.
        /// </summary>
        private readonly Stack<ContextMenu> _contextMenus = new Stack<ContextMenu>();
        /// <summary>
        /// Reused for the fader open button; it stays null in design mode because the constructor
        /// returns early.
        /// </summary>
        private readonly TouchContextMenu _openMenu;
        private readonly TouchContextMenu _closeMenu;


        public ChannelDetailsFaderView()
        {
            InitializeComponent();

            // Returning here skips creating the two menus, so in the designer they remain null.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            _openMenu = new TouchContextMenu{StaysOpen = false};
            _closeMenu = new TouchContextMenu{StaysOpen = false};
        }

        /// <summary>
        /// Opens the button's own XAML-assigned ContextMenu to its left, which assumes
        /// btn.ContextMenu is set.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                btn.ContextMenu.Placement = PlacementMode.Left;
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Copies the menu's open state onto its PriroraButton target's Checked, so the button
        /// looks pressed exactly while its menu is open.
        /// </summary>
        private void ContextMenu_OnOpenStateChanged(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu ctx)
            {
                if (ctx.PlacementTarget is PriroraButton sender1)
                {
                    sender1.Checked = ctx.IsOpen;
                }
            }
        }

        // fader control

        private void SaveConfig(object selection)
        {
            var sender = selection as MenuItem;
            var fvm = DataContext as FaderViewModel;
            if (sender != null && fvm != null)
            {
                // The clicked item's DataContext must be a boxed int, or the cast throws; the
                // group change is requested, not set directly.
                fvm.AutomixPanel.Group.Value.RequestSetValue((int) sender.DataContext);
            }
        }

        private void AutomixGroupSelectMenuItem_OnClick(object sender, RoutedEventArgs e) => SaveConfig(sender);

        /// <summary>
        /// Acts only when ShouldHandleTouchEvents is set, and closes the enclosing ContextMenu
        /// itself before applying the choice. The AFL and PFL touch handlers below follow the same
        /// pattern.
        /// </summary>
        private void AutomixGroupSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            (sender as MenuItem)?.FindVisualParent<ContextMenu>()?.Apply(x => x.IsOpen = false);
            SaveConfig(sender);
        }

        private void DeployFunction(object selection)
        {
            var sender = selection as MenuItem;
            var fvm = DataContext as FaderViewModel;
            if (sender != null && fvm != null)
            {
                // The item's DataContext must be a string, which becomes the requested AFL feed
                // point; ListDeployment does the same for PFL.
                fvm.FaderPanel.AflFeedPoint.RequestSetValue((string) sender.DataContext);
            }
        }

        private void AflFeedSelectMenuItem_OnClick(object sender, RoutedEventArgs e) => DeployFunction(sender);

        private void AflFeedSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            (sender as MenuItem)?.FindVisualParent<ContextMenu>()?.Apply(x => x.IsOpen = false);
            DeployFunction(sender);
        }

        private void ListDeployment(object selection)
        {
            var sender = selection as MenuItem;
            var fvm = DataContext as FaderViewModel;
            if (sender != null && fvm != null)
            {
                fvm.FaderPanel.PflFeedPoint.RequestSetValue((string) sender.DataContext);
            }
        }

        private void PflFeedSelectMenuItem_OnClick(object sender, RoutedEventArgs e) => ListDeployment(sender);

        private void PflFeedSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            (sender as MenuItem)?.FindVisualParent<ContextMenu>()?.Apply(x => x.IsOpen = false);
            ListDeployment(sender);
        }

        private void TestNode(object selection)
        {
            var sender = selection as MenuItem;
            var fvm = DataContext as FaderViewModel;
            if (sender != null && fvm != null)
            {
                // Sends a press only when it would change the lock. A bool CommandParameter equal
                // to BoolLedState does nothing, e.g. true while the LED is already on. A missing
                // or non-bool parameter always presses.
                if (!(sender.CommandParameter is bool p) || p != fvm.FaderPanel.MuteLock.BoolLedState)
                {
                    fvm.FaderPanel.MuteLock.SendPress();
                }
            }
        }

        private void MuteLockMenuItem_OnClick(object sender, RoutedEventArgs e) => TestNode(sender);

        /// <summary>
        /// Unlike the other touch handlers, this one does not check ShouldHandleTouchEvents.
        /// </summary>
        private void MuteLockMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            (sender as MenuItem)?.FindVisualParent<ContextMenu>()?.Apply(x => x.IsOpen = false);
            TestNode(sender);
        }

        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Only menus whose placement target is a FrameworkElement are detached; InsertEditor
            // subscribes this handler to the fader start menus.
            if ((sender as ContextMenu)?.PlacementTarget is FrameworkElement owner)
            {
                UpdateReference(owner);
            }
        }

        private void UpdateReference(FrameworkElement owner)
        {
            PriroraAssert.Assert(owner != null);
            PriroraAssert.Assert(owner.ContextMenu != null);
            // Unsubscribing first keeps the close below from re-entering ContextMenu_OnClosed.
            // Detaching the menu makes the next click in DisposeSymbol rebuild it through
            // InsertEditor, which subscribes again.
            owner.ContextMenu.Closed -= ContextMenu_OnClosed;
            owner.ContextMenu.IsOpen = false;
            owner.ContextMenu = null;
        }

        private void CopyOptions(ContextMenu ctx, UIElement target)
        {
            ctx.PlacementTarget = target;
            ctx.Placement = PlacementMode.Left;
            // Stacked before opening, so ListEmulator can later close this level along with any
            // submenus.
            _contextMenus.Push(ctx);
            ctx.IsOpen = true;
        }

        private void InsertEditor(TouchContextMenu menu, ObservableCollection<FaderStartEventsViewModel.EventAndSourceContainer> items)
        {
            // Entries with a null DisplayString become a single NONE node kept outside the tree,
            // with the last such entry winning. All other entries become children of rootNode.
            var rootNode = new MenuListNode("Root", "");
            MenuListNode noneItem = null;
            foreach (var eventAndSourceContainer in items)
            {
                if (eventAndSourceContainer.DisplayString == null)
                {
                    noneItem = new MenuListNode("NONE", "")
                    {
                        Parameter = eventAndSourceContainer
                    };
                    continue;
                }
                var node = new MenuListNode(eventAndSourceContainer.DisplayString, "")
                {
                    Parameter = eventAndSourceContainer
                };
                rootNode.AddChild(node);
            }
            // The node returned by FragmentNodeItems supplies the top level, not rootNode. NONE is
            // inserted afterwards at index 0, so it stays first and is kept out of the
            // fragmenting.
            var menuListNode = rootNode.FragmentNodeItems(null, 16);
            if (noneItem != null)
            {
                menuListNode.InsertChild(0, noneItem);
            }
            menu.DataContext = menuListNode.ReadOnlyChildren;
            // Closing the menu runs UpdateReference, which detaches it from its button.
            menu.Closed += ContextMenu_OnClosed;
        }

        /// <summary>
        /// Toggles the fader start menu on a button. With no menu attached, one is built and
        /// attached. If one is attached and open, it is closed and detached. If one is attached and
        /// closed, it is reopened unchanged. The current selection is then marked and the menu
        /// opened.
        /// </summary>
        private void DisposeSymbol(PriroraButton sender, TouchContextMenu menu, ObservableCollection<FaderStartEventsViewModel.EventAndSourceContainer> items, FaderStartEventsViewModel.EventAndSourceContainer selectedItem)
        {
            if (sender.ContextMenu == null)
            {
                InsertEditor(menu, items);
                sender.ContextMenu = menu;
            }
            else if (sender.ContextMenu.IsOpen)
            {
                UpdateReference(sender);
                return;
            }
            PriroraAssert.Assert(sender.ContextMenu != null);
            // BeginInvoke only queues the marking, so it runs after CopyOptions below has opened
            // the menu.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (sender.ContextMenu.DataContext is IEnumerable<MenuListNode> enumerable)
                {
                    var found = false;
                    foreach (var menuListNode in enumerable)
                    {
                        menuListNode.RemoveSelections();
                        // Each top-level node has its selections cleared, but once found is true
                        // no later node is searched. A null selectedItem matches the entry with a
                        // null DisplayString and SourceIndex 0.
                        found |= !found && menuListNode.FindAndSelectMenuItem(x => 
                                                           x.Parameter is FaderStartEventsViewModel.EventAndSourceContainer p && (selectedItem == null ? p.DisplayString == null && p.SourceIndex == 0 : p.Equals(selectedItem)));
                    }
                }
            }));
            CopyOptions(sender.ContextMenu, sender);
        }

        private void FaderOpenMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is PriroraButton btn))
            {
                return;
            }
            if (!(DataContext is FaderViewModel fvm))
            {
                return;
            }
            // Same flow as the close button, but with the open menu and the open event modules.
            DisposeSymbol(btn, _openMenu, fvm.FaderStarts.SelectableFaderOpenEventModules, fvm.FaderStarts.SelectedFaderOpenEventModule);
        }

        private void FaderCloseMenuButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is PriroraButton btn))
            {
                return;
            }
            if (!(DataContext is FaderViewModel fvm))
            {
                return;
            }
            DisposeSymbol(btn, _closeMenu, fvm.FaderStarts.SelectableFaderCloseEventModules, fvm.FaderStarts.SelectedFaderCloseEventModule);
        }

        private void MenuItem_OnClick(object sender, RoutedEventArgs e) => ExitEmulator(sender);

        /// <summary>
        /// Acts only when ShouldHandleTouchEvents is set.
        /// </summary>
        private void MenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }
            ExitEmulator(sender);
        }

        private void ExitEmulator(object selection)
        {
            if (!(selection is MenuItem menuItem))
            {
                return;
            }
            if (!(menuItem.DataContext is MenuListNode menuListNode))
            {
                return;
            }
            // A node with children gets a fresh second-level menu attached to this item.
            // StaysOpenOnClick keeps the parent menu up, and CopyOptions stacks the new menu for
            // ListEmulator.
            if (menuListNode.HasSubMenu)
            {
                menuItem.StaysOpenOnClick = true;
                var lvl2Ctx = (TouchContextMenu) (menuItem.ContextMenu = new TouchContextMenu());
                lvl2Ctx.DataContext = menuListNode.ReadOnlyChildren;
                CopyOptions(lvl2Ctx, menuItem);
                menuItem.IsSubmenuOpen = true;
                // Set only after opening, so a click outside the submenu closes it.
                lvl2Ctx.StaysOpen = false;
            }
            else
            {
                // A leaf carrying an EventAndSourceContainer is applied through
                // FaderStartEventsViewModel and marked selected, and then every stacked menu is
                // closed.
                if (menuListNode.Parameter is FaderStartEventsViewModel.EventAndSourceContainer esc && (DataContext as FaderViewModel)?.FaderStarts is FaderStartEventsViewModel creator)
                {
                    creator.SelectFaderStartEventModule(esc);
                    menuListNode.IsSelected = true;
                    ListEmulator();
                }
            }
        }

        private void ListEmulator()
        {
            // Pops the innermost menu first, so submenus close before their parents; the stack
            // ends empty.
            while (_contextMenus.Count > 0)
            {
                var contextMenu = _contextMenus.Pop();
                contextMenu?.Apply(x => x.IsOpen = false);
            }
        }

        /// <summary>
        /// These paging and toggle handlers do nothing when DataContext is not a FaderViewModel.
        /// </summary>
        private void AutomixDepthButton_OnClick(object sender, RoutedEventArgs e) => (DataContext as FaderViewModel)?.AutomixPanel.ToggleAlterDepth();

        private void VcaPrevious_OnClick(object sender, RoutedEventArgs e) => (DataContext as FaderViewModel)?.Vcas.PagePrev();

        private void VcaNext_OnClick(object sender, RoutedEventArgs e) => (DataContext as FaderViewModel)?.Vcas.PageNext();

        private void MGPrevious_OnClick(object sender, RoutedEventArgs e) => (DataContext as FaderViewModel)?.MuteGroups.PagePrev();

        private void MGNext_OnClick(object sender, RoutedEventArgs e) => (DataContext as FaderViewModel)?.MuteGroups.PageNext();
    }
}
