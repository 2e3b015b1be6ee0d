/*
 * Code-behind for a button that lets the user pick an event module from a touch context menu. The
 * menu is built on first press from the view model's selectable modules, fragmented with a size
 * argument of 16, and a "NONE" entry is pinned at the top. Choosing a node with children opens a
 * nested menu on that item. Every menu opened through OpenContextMenu is pushed onto a shared
 * stack, so choosing a leaf can close the whole chain, while a second press on the button closes
 * its menu instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using PRIRORA.TempestUtils;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;


namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader

{
	public partial class AfvEventSelectButton
	{
		private readonly TouchContextMenu eventContextMenu;
		/// <summary>
		/// Menus in the order they were opened, the root menu first and then nested submenus.
		/// CloseAllContextMenus drains it from newest to oldest.
		/// </summary>
		private readonly Stack<ContextMenu> openContextMenus = new Stack<ContextMenu>();

		public AfvEventSelectButton(
		)
		{
			this.InitializeComponent(
			);

			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				// The menu is created only at runtime, so in the designer this field stays null.
				this.eventContextMenu = new TouchContextMenu
				{
					StaysOpen = false
				};
			}
		}


		private void ContextMenu_OnClosed(
		object sender,
		RoutedEventArgs e
		)
		{
			var contextMenu = sender as ContextMenu;

			// PlacementTarget is the button or menu item that the menu was opened on, so closing
			// it detaches this handler and clears that element's ContextMenu.
			var placementTarget = ( contextMenu != null )
			? contextMenu.PlacementTarget as FrameworkElement
			: null;

			if (placementTarget != null)
			{
				this.CloseContextMenu(placementTarget);
			}
		}


		private void OpenContextMenu(
		ContextMenu contextMenu,
		UIElement placementTarget
		)
		{
			contextMenu.PlacementTarget = placementTarget;
			contextMenu.Placement = PlacementMode.Left;

			this.openContextMenus.Push(contextMenu);

			contextMenu.IsOpen = true;
		}


		private void BuildContextMenu(
		)
		{
			if (!( this.DataContext is AfvEventsViewModel vm ))
			{
				// The VM is not yet available - return to try again later.

				return;
			}

			var eventModules = vm.SelectableAfvEventModules.ToList(
			);

			var rootNode = new MenuListNode("Root", "");

			MenuListNode noneNode = null;

			foreach (var eventModule in eventModules)
			{
				// A module with a null DisplayString is the "none" choice. It is kept out of the
				// fragmented tree, and if several such modules exist, the last one wins.
				if (eventModule.DisplayString == null)
				{
					noneNode = new MenuListNode("NONE", "")
					{
						Parameter = eventModule
					};
				}
				else
				{
					var childNode = new MenuListNode(eventModule.DisplayString, "")
					{
						Parameter = eventModule
					};

					rootNode.AddChild(childNode);
				}
			}

			var fragmentedNode = rootNode.FragmentNodeItems(null, 16);

			if (noneNode != null)
			{
				// It is inserted after fragmenting so that it sits at index 0 of the top level
				// rather than inside a page.
				fragmentedNode.InsertChild(0, noneNode);
			}

			this.eventContextMenu.DataContext = fragmentedNode.ReadOnlyChildren;

			this.eventContextMenu.Closed += this.ContextMenu_OnClosed;
		}


		private void CloseContextMenu(
		FrameworkElement element
		)
		{
			PriroraAssert.Assert(element != null);

			PriroraAssert.Assert(element.ContextMenu != null);

			element.ContextMenu.Closed -= this.ContextMenu_OnClosed;

			element.ContextMenu.IsOpen = false;
			// Clearing the ContextMenu sends the next button press down the build path, so the
			// menu is rebuilt from the current module list.
			element.ContextMenu = null;
		}


		private void MenuButton_OnClick(
		object sender,
		RoutedEventArgs e
		)
		{
			if (!( sender is PriroraButton button ))
			{
				// Don't seem to be in expected configuration state.

				return;
			}

			if (!( this.DataContext is AfvEventsViewModel vm ))
			{
				return;
			}

			if (button.ContextMenu == null)
			{
				this.BuildContextMenu(
				);

				button.ContextMenu = this.eventContextMenu;
			}
			else
			{
				if (button.ContextMenu.IsOpen)
				{
					// Second press is close.

					this.CloseContextMenu(button);

					return;
				}
			}

			PriroraAssert.Assert(button.ContextMenu != null);

			// BeginInvoke queues the delegate, so it marks the selection only after
			// OpenContextMenu below has opened the menu.
			Dispatcher.BeginInvoke(
			new Action(
			() =>
			{
				var selectedItem = vm.SelectedAfvModule;

				if (button.ContextMenu.DataContext is IEnumerable<MenuListNode> menuNodes)
				{
					var selected = false;

					foreach (var menuNode in menuNodes)

					{
						menuNode.RemoveSelections();

						if (!selected)
						{
							// With no selected module, the match is the none container (null
							// DisplayString and DestinationIndex 0). Otherwise the match uses
							// Equals. Once a top-level node reports a match, later nodes only have
							// their selections removed.
							selected |= menuNode.FindAndSelectMenuItem(
							(MenuListNode node)
							=> node.Parameter is AfvEventsViewModel.EventAndDestinationContainer container && (
							( selectedItem == null )
							? ( container.DisplayString == null && container.DestinationIndex == 0 )
							: container.Equals(selectedItem)));
						}
					}
				}
			}));

			this.OpenContextMenu(button.ContextMenu, button);
		}


		private void MenuItem_OnClick(
		object sender,
		RoutedEventArgs e
		)
		{
			this.HandleMenuItemSelected(sender);
		}

		private void MenuItem_OnTouchUp(
		object sender,
		TouchEventArgs e
		)
		{
			// When touch handling is off, a menu item is selected only through the Click handler.
			if (!ProcessUtil.ShouldHandleTouchEvents)
			{
				return;
			}

			this.HandleMenuItemSelected(sender);
		}


		private void HandleMenuItemSelected(
		object sender
		)
		{
			if (!( sender is MenuItem mi ))
			{
				// Don't seem to be in expected configuration state.

				return;
			}

			if (!( mi.DataContext is MenuListNode listNode ))
			{
				return;
			}

			if (listNode.HasSubMenu)
			{
				// This keeps the parent menu open while the nested menu opens beside the item.
				// Because OpenContextMenu pushes it onto the stack, a later leaf choice also
				// closes it.
				mi.StaysOpenOnClick = true;

				var subMenu = new TouchContextMenu(
				)

				{
					DataContext = listNode.ReadOnlyChildren
				};

				mi.ContextMenu = subMenu;

				this.OpenContextMenu(subMenu, mi);

				mi.IsSubmenuOpen = true;

				subMenu.StaysOpen = false;
			}
			else
			{
				// Set the correct destination!

				if (( listNode.Parameter is AfvEventsViewModel.EventAndDestinationContainer container ) && ( this.DataContext is AfvEventsViewModel viewModel ))
				{
					viewModel.SelectEventModule(container);

					// The node is marked selected before all menus close, so it shows as chosen if
					// the tree is reused.
					listNode.IsSelected = true;

					this.CloseAllContextMenus(
					);
				}
			}
		}


		private void CloseAllContextMenus(
		)
		{
			while (( this.openContextMenus.Count ) > 0)
			{
				var target = this.openContextMenus.Pop(
				);

				if (target != null)
				{
					target.IsOpen = false;
				}
			}
		}
	}
}
