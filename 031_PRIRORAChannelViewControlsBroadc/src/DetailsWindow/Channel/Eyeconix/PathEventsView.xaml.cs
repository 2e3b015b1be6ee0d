/*
 * A WPF user control lets the user pick a path event for each of three path-control buttons
 * through touch context menus. Pressing a button fills that slot's reusable menu from the view
 * model's selectable list, names it after the slot, attaches it to the button and opens it, then
 * marks the entry matching the view model's current choice. Items with children open nested menus
 * that are pushed on a shared stack. Choosing a leaf closes every stacked menu and takes the slot
 * number from the bottom (root) menu's name before calling SelectPathEventModule. Closing a menu
 * detaches it from its button, so the next press rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.TempestUtils;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using PRIRORA.UIFramework;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Eyeconix
{
	/// <summary>
	/// Interaction logic for PathEventsView.xaml
	/// </summary>
	public partial class PathEventsView : UserControl
	{
		/// <summary>
		/// Menus opened since the last button press, with the slot's root menu at the bottom;
		/// ShowPathSelectMenu clears it and OpenContextMenu pushes each menu.
		/// </summary>
		private readonly Stack<ContextMenu> mContextStack = new Stack<ContextMenu>();
		/// <summary>
		/// One reusable menu per slot, created only outside design mode, so in the designer these
		/// stay null.
		/// </summary>
		private readonly TouchContextMenu mPathControlMenu1;
		private readonly TouchContextMenu mPathControlMenu2;
		private readonly TouchContextMenu mPathControlMenu3;

		/// <summary>
		/// Names given to each slot's root menu; HandlePathEventSelected maps them back to module
		/// numbers 1 to 3.
		/// </summary>
		private const string kPathControl1 = "PathControl1";
		private const string kPathControl2 = "PathControl2";
		private const string kPathControl3 = "PathControl3";

		/// <summary>
		/// Compared with the pressed button's Name to decide which slot's options, current choice
		/// and menu are used.
		/// </summary>
		private const string kPathControlBtnName1 = "PathControlBtn1";
		private const string kPathControlBtnName2 = "PathControlBtn2";
		private const string kPathControlBtnName3 = "PathControlBtn3";


		public PathEventsView()
		{
			InitializeComponent();
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				mPathControlMenu1 = new TouchContextMenu
				{
					StaysOpen = false,
				};

				mPathControlMenu2 = new TouchContextMenu
				{
					StaysOpen = false,
				};

                mPathControlMenu3 = new TouchContextMenu
                {
                    StaysOpen = false,
                };

            }
        }

        private void PathEventSelectMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
			HandlePathEventSelected(sender);
        }

        private void PathEventSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
			// Touch input is acted on only when ShouldHandleTouchEvents is set, while the click
			// handler always runs.
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			HandlePathEventSelected(sender);
		}

		private void HandlePathEventSelected(object sender)
		{
			var menuItem = sender as MenuItem;
			var viewModel = DataContext as PathEventsViewModel;
			var payload = menuItem?.DataContext as MenuListNode;

			if (payload == null || viewModel == null)
				return;

			// A node with children opens its children in a new touch menu attached to the item;
			// pushing it on the stack lets a later leaf choice close it along with its parents.
			if (payload.HasSubMenu)
			{
				menuItem.StaysOpenOnClick = true;
				var contextMenu = new TouchContextMenu
				{
					DataContext = payload.ReadOnlyChildren,
				};
				menuItem.ContextMenu = contextMenu;
				OpenContextMenu(contextMenu, menuItem);
				menuItem.IsSubmenuOpen = true;
				contextMenu.StaysOpen = false;
				return;
			}

			var pathEvent = payload.Parameter as PathEventsViewModel.PathEventAndSourceContainer;

			if (pathEvent == null)
				return;

			ContextMenu parentMenu = null;

			// Pops down to the bottom, so parentMenu ends as the root menu, e.g. a stack of
			// [PathControl2 root, submenu] leaves the root named PathControl2, giving module 2.
			while (mContextStack.Count > 0)
			{
				parentMenu = mContextStack.Pop();
				if (parentMenu != null)
				{
					parentMenu.IsOpen = false;
				}
			}

			// With an empty stack there is no root menu to say which slot the choice belongs to,
			// so nothing is selected.
			if (parentMenu == null)
			{
				return;
			}

			// Stays 0 if the root menu's name matches none of the slot names.
			int pathEventModule = 0;
			switch (parentMenu.Name)
			{
				case kPathControl1:
					pathEventModule = 1;
					break;
				case kPathControl2:
					pathEventModule = 2;
					break;
                case kPathControl3:
                    pathEventModule = 3;
                    break;
            }

			viewModel.SelectPathEventModule(pathEvent, pathEventModule);
			payload.IsSelected = true;
		}

		private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
		{
			var btn = sender as PriroraButton;
			var viewModel = DataContext as PathEventsViewModel;

			if (btn == null || viewModel == null)
				return;

			IReadOnlyCollection<PathEventsViewModel.PathEventAndSourceContainer> pathEvents = null;
			PathEventsViewModel.PathEventAndSourceContainer currentPathEvent = null;
			var contextMenuName = string.Empty;

			var contextMenu = (TouchContextMenu)null;
			// A button name matching no slot leaves pathEvents null, so no menu is shown.
			switch (btn.Name)
			{
				case kPathControlBtnName1:
					contextMenuName = kPathControl1;
					pathEvents = viewModel.SelectablePathEventModules1;
					currentPathEvent = viewModel.SelectedPathEventModule1;
					contextMenu = mPathControlMenu1;
					break;

				case kPathControlBtnName2:
					contextMenuName = kPathControl2;
					pathEvents = viewModel.SelectablePathEventModules2;
					currentPathEvent = viewModel.SelectedPathEventModule2;
					contextMenu = mPathControlMenu2;
					break;

				case kPathControlBtnName3:
					contextMenuName = kPathControl3;
					pathEvents = viewModel.SelectablePathEventModules3;
					currentPathEvent = viewModel.SelectedPathEventModule3;
					contextMenu = mPathControlMenu3;
					break;
			}

			if (pathEvents != null)
				ShowPathSelectMenu(btn, contextMenu, pathEvents, currentPathEvent, contextMenuName);
		}

		private void PopulateContextMenu(TouchContextMenu mPathControlMenu, IEnumerable<PathEventsViewModel.PathEventAndSourceContainer> pathSelectableOptions)
		{
			// Entries with a null DisplayString become one "NONE" node (the last such entry wins);
			// the others are added under a root that is then split by FragmentNodeItems.
			var menuList = new MenuListNode("Root", "");

			MenuListNode menuListNode = null;

			foreach (var pathEvent in pathSelectableOptions)
			{
				if (pathEvent.DisplayString == null)
				{
					menuListNode = new MenuListNode("NONE", "")
					{
						Parameter = pathEvent
					};
				}
				else
				{
                    var itemModel = new MenuListNode(pathEvent.DisplayString, "")
					{
						Parameter = pathEvent
					};

					menuList.AddChild(itemModel);
				}
			}

			var pathSourceMenuList = menuList.FragmentNodeItems(null, 16);

			// The NONE node is inserted at index 0 after fragmenting, so it is always first and
			// never split into a group.
			if (menuListNode != null)
			{
				pathSourceMenuList.InsertChild(0, menuListNode);
			}

			mPathControlMenu.DataContext = pathSourceMenuList.ReadOnlyChildren;
			// A handler is added on every populate; ClosePopupMenu removes one each time the menu
			// closes, keeping the count balanced.
			mPathControlMenu.Closed += ContextMenu_OnClosed;

		}

		private void ShowPathSelectMenu(FrameworkElement pathSelectControl, TouchContextMenu contextMenu, IEnumerable<PathEventsViewModel.PathEventAndSourceContainer> pathSelectableOptions, PathEventsViewModel.PathEventAndSourceContainer currentPathEvent, string contextMenuName)
		{
			// With no menu attached, the slot menu is rebuilt from the current options; if an
			// attached menu is already open, the press closes and detaches it instead, acting as a
			// toggle.
			if (pathSelectControl.ContextMenu == null)
			{
				PopulateContextMenu(contextMenu, pathSelectableOptions);
				contextMenu.Name = contextMenuName;

				pathSelectControl.ContextMenu = contextMenu;
			}
			else
			{
				// Popup is alreay open, so close it and remove it from
				// the parent.  This can happen when dismissing the popup
				// by clicking outside of the menu.
				if (pathSelectControl.ContextMenu.IsOpen)
				{
					ClosePopupMenu(pathSelectControl);
					return;
				}
			}

			PriroraAssert.Assert(pathSelectControl.ContextMenu != null);
			// Queued on the dispatcher so it runs after the menu below is opened. All top-level
			// nodes lose their old selection, but only the first match is selected; when the
			// current choice is null or invalid, the entry with no DisplayString and SourceIndex 0
			// is chosen.
			Dispatcher.BeginInvoke(new Action(() =>	// Update the selection to match what was cached in viewmodel.
			{
				var menuNodes = pathSelectControl.ContextMenu.DataContext as IEnumerable<MenuListNode>;
				if (menuNodes == null)
					return;

				bool found = false;
				foreach (var node in menuNodes)
				{
					node.RemoveSelections();
					if (!found)
					{
						found |= node.FindAndSelectMenuItem(item =>
						{
							var pathEvent = item.Parameter as PathEventsViewModel.PathEventAndSourceContainer;
							if (pathEvent == null)
								return false;

							if (currentPathEvent == null || !currentPathEvent.IsValid)
								return pathEvent.DisplayString == null && pathEvent.SourceIndex == 0;

							return pathEvent.Equals(currentPathEvent);
						});
					}
				}
			}));
			// Clearing first makes this root menu the bottom entry that HandlePathEventSelected
			// later reads.
			mContextStack.Clear();
			OpenContextMenu(pathSelectControl.ContextMenu, pathSelectControl);     // With lists of this size, it's less expensive to build on the fly then to cache things for each control.
		}

		private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
		{
			var cm = sender as ContextMenu;

			// PlacementTarget is the element the menu was opened on, set by OpenContextMenu.
			var fe = cm?.PlacementTarget as FrameworkElement;
			if (fe != null)
				ClosePopupMenu(fe);
		}

		private void ClosePopupMenu(FrameworkElement element)
		{
			PriroraAssert.Assert(element != null);
			PriroraAssert.Assert(element.ContextMenu != null);

			// Remove handler to avoid infinite loop
			element.ContextMenu.Closed -= ContextMenu_OnClosed;

			// Close and release this popup menu.  This will free memory
			// and will also stop the popup from re-opening when the control
			// gets focus.
			element.ContextMenu.IsOpen = false;
			// Detaching sends the next button press down the rebuild branch of ShowPathSelectMenu.
			element.ContextMenu = null;
		}

		private void OpenContextMenu(ContextMenu contextMenu, UIElement placementTarget)
		{
			contextMenu.PlacementTarget = placementTarget;
			// Every menu, root or nested, opens to the left of its target.
			contextMenu.Placement = PlacementMode.Left;

			// Pushing before opening keeps the stack's order matching the nesting of open menus.
			mContextStack.Push(contextMenu);
			contextMenu.IsOpen = true;
		}
	}
}
