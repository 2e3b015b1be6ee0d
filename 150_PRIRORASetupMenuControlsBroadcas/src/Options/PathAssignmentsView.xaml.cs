using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.GUIUtils.HelperClasses;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.ViewModel.PathAssignmentMenu;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
	/// <summary>
	/// Interaction logic for PathAssignmentsView.xaml
	/// </summary>
	public partial class PathAssignmentsView
	{
		private static readonly GuiSeverityTraceSource s_trace = new GuiSeverityTraceSource(
			nameof(PathAssignmentsView), SourceLevels.Warning);

		/// <summary>
		/// Initializes a new instance of the <see cref="PathAssignmentsView"/> class.
		/// </summary>
		public PathAssignmentsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Arrows the click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void Arrow_Click(object sender, RoutedEventArgs e)
		{
			// The arrow button is the only control wired to this handler, so any other sender is
			// ignored.
			if (!(sender is PriroraButton arrowButton))
				// should never happen.
				return;

			// Closing an already open menu first means a second tap rebuilds it from current state
			// rather than stacking a new menu on top.
			if (arrowButton.ContextMenu != null && arrowButton.ContextMenu.IsOpen)
				// the context menu is already open
				// close it.
				arrowButton.ContextMenu.IsOpen = false;

			if (!(DataContext is RegularityRegularLabellingViewModel viewModel))
			{
				s_trace.TraceEvent(TraceEventType.Error, "Arrow_Click received DataContext of unsupported type {0}", DataContext?.GetType());
				return;
			}

			// The shared path list is reused for every open, so selection flags left from a
			// previous open must be cleared before marking the current one.
			var pathsMenuItems = SelectablePathsMenuViewModel.TheSelectablePathsMenuViewModel.PathDisplayList;
			if (pathsMenuItems == null)
			{
				s_trace.TraceEvent(TraceEventType.Error, "Arrow_Click failed to find any Paths list entries");
				return;
			}

			// make sure the MenuListNode isn't null.
			var pathsToUse = pathsMenuItems.WhereNotNull().ToList();
			// Every node, including nested ones, is deselected before the current assignment is
			// searched, so at most one branch ends up marked.
			UpdateReference(pathsToUse);
			// Filtering must happen before marking so the selection search walks the reduced Path
			// Select node, not the full one.
			DeployAddin(pathsToUse);

			// Clear previous selections and mark the current assignment
			foreach (var m in pathsToUse)
			{
				m.RemoveSelections();
				// Only the first match is marked; later top-level nodes are still cleared but
				// never searched.
				if (DeployFunction(m, viewModel))
					// a MenuListNode has been found
					// stop processing
					break;
			}

			// The new menu
			var contextMenu = new TouchContextMenu { DataContext = pathsToUse };

			// Assigning the menu to ArrowButton lets TestNode find the root menu later to register
			// submenus and close it.
			ArrowButton.ContextMenu = contextMenu;
			ListDeployment(contextMenu, arrowButton);
		}

		/// <summary>
		/// Replaces the Path Select node with one holding only the allowed regularities.
		/// </summary>
		/// <param name="list"></param>
		private void DeployAddin(List<MenuListNode> list)
		{
			// No list, not much to do
			if (list == null)
				return;

			// Find the Path Select node
			var last = list.FirstOrDefault(i => i.DisplayString.Equals("Path Select"));
			// Without a Path Select entry the list is shown unfiltered.
			if (last == null)
				return;

			// Build the replacement node
			var reporter = new PathAssignmentMenuListNode(
				new NetworkTypes.MiscAssignerArgs.PathAssignmentMenuItem("Path Select", AssignerRegularity.None, 0, 0, ""));

			// Set to selected, if last was.
			reporter.IsSelected = last.IsSelected;

			// The regularities allowed for this view
			var eventArgs = new AllowedRegularityFilter();
			// A null result means no filtering: ResolveTreeNode then keeps every child.
			eventArgs.AllowedRegularities = SaveConfig();

			// Process children
			foreach (var menuItem in last
				.ReadOnlyChildren.Where(eventArgs.ResolveTreeNode))
				reporter.AddChild(menuItem);

			// Make the switch
			list.Remove(last);
			// The replacement is appended, so Path Select moves to the end of the menu regardless
			// of where it was.
			list.Add(reporter);
		}

		/// <summary>
		/// Saves the configuration.
		/// </summary>
		/// <returns>Returns allowed regularities.</returns>
		private IEnumerable<AssignerRegularity> SaveConfig()
		{
			// Make sure this is the right context
			var ctx = DataContext as RegularityRegularLabellingViewModel;
			if (ctx == null)
				s_trace.TraceEvent(TraceEventType.Error,
					"GetAllowedRegularities found unsupported DataContext {0}", DataContext?.GetType());

			// Returns null when the DataContext is the wrong type, which disables regularity
			// filtering.
			return ctx?.RegularityRegular.ValidRegularities;
		}

		/// <summary>
		/// Selects the node matching the current assignment, searching sub menus recursively.
		/// </summary>
		/// <param name="m"></param>
		/// <param name="viewmodel"></param>
		private bool DeployFunction(MenuListNode m, RegularityRegularLabellingViewModel viewmodel)
		{
			if (m == null)
				return false;

			var node = m as PathAssignmentMenuListNode;
			if (node != null)
			{
				// With no view model, the node with regularity None counts as the current
				// assignment.
				if (viewmodel == null &&
					node.Item.Regularity == AssignerRegularity.None)
				{
					m.IsSelected = true;
					return true;
				}

				// Both regularity and regular number must match; a matching regularity alone is
				// not enough.
				if (viewmodel != null &&
					node.Item.Regularity == viewmodel.RegularityRegular.RegularityValue &&
					node.Item.Regular == viewmodel.RegularityRegular.RegularValue)
				{
					m.IsSelected = true;
					return true;
				}
			}

			if (m.HasSubMenu)
				foreach (var li in m.ReadOnlyChildren)
					// Recursion
					if (DeployFunction(li, viewmodel))
					{
						// Parents of a matching child are marked too, so the path to the current
						// assignment is highlighted at each level.
						m.IsSelected = true;
						return true;
					}

			return false;
		}

		/// <summary>
		/// Open the ContextMenu
		/// </summary>
		/// <param name="contextMenu"></param>
		/// <param name="client"></param>
		private void ListDeployment(ContextMenu contextMenu, UIElement client)
		{
			contextMenu.PlacementTarget = client;
			contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
			// Opening the menu to the right of the target keeps nested submenus stepping sideways
			// from their parent item.
			contextMenu.IsOpen = true;
		}

		/// <summary>
		/// Opens the sub menu of the node or applies its assignment
		/// </summary>
		/// <param name="sender"></param>
		private void TestNode(object sender)
		{
			// Drop out if no sender is provided
			var senderItem = sender as MenuItem;
			if (senderItem == null)
				return;

			var node = senderItem.DataContext as MenuListNode;
			var treeNode = senderItem.DataContext as PathAssignmentMenuListNode;

			// Drop out if no Node found
			if (node == null)
				return;

			// Found a submenu, don't close the menu
			if (node.HasSubMenu)
			{
				// Keeps the parent menu open while its submenu is shown, so the tap does not
				// dismiss the whole tree.
				senderItem.StaysOpenOnClick = true;

				var submenu = new TouchContextMenu();
				senderItem.ContextMenu = submenu;
				submenu.DataContext = node.ReadOnlyChildren;

				ListDeployment(submenu, senderItem);
				senderItem.IsSubmenuOpen = true;
				(ArrowButton.ContextMenu as TouchContextMenu)?.AddSubMenu(submenu);
				return;
			}

			var viewmodel = DataContext as RegularityRegularLabellingViewModel;
			if (viewmodel == null)
			{
				s_trace.TraceEvent(TraceEventType.Error,
					"SelectMenuItem called with invalid DataContext {0}", DataContext?.GetType());
				return;
			}

			// Nodes that are not PathAssignmentMenuListNode request the default regularity with
			// regular 0.
			var regularity = default(AssignerRegularity);
			var regular = default(int);
			
			// do a null check
			if (treeNode != null)
			{
				regularity = treeNode.Item.Regularity;
				regular = treeNode.Item.Regular;
			}

			// Set the choice
			viewmodel.RegularityRegular.RequestSetValue(regularity, regular);
			node.IsSelected = true;

			// null check
			var menu = ArrowButton.ContextMenu as TouchContextMenu;
			if (menu != null)
			{
				menu.Close();
				return;
			}

			PriroraAssert.Assert(false, "Not a valid TouchContextMenu");
		}

		/// <summary>
		/// Start with a clean slate
		/// </summary>
		private static void UpdateReference(IEnumerable<MenuListNode> list)
		{
			foreach (var m in list)
			{
				m.IsSelected = false;
				if (m.HasSubMenu)
					// recursion
					UpdateReference(m.ReadOnlyChildren);
			}
		}

		/// <summary>
		/// Pick a menu item (PreviewMouseDown)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// The press is recorded and handled here so the default menu behavior does not act on
			// the press; selection only happens on a matching release.
			mouseDownSend = sender;
			e.Handled = true;
		}

		/// <summary>
		/// Pick a menu item (TouchDown)
		/// </summary>
		/// <param name="sender"></param>
		private void Menu_OnTouchDown(object sender, TouchEventArgs e)
		{
			// The Touch Events do not seem to work on some of our older touch panels
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			mouseDownSend = sender;
			e.Handled = true;
		}

		/// <summary>
		/// Menu item is clicked, test it
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Menu_OnClick(object sender, RoutedEventArgs e)
		{
			// Only acts when press and release hit the same item, so dragging off an item cancels
			// the choice.
			if (mouseDownSend != null && mouseDownSend.Equals(sender))
				TestNode(sender);
			// Cleared on every release so a stale press cannot pair with a later click on another
			// item.
			mouseDownSend = null;
			e.Handled = true;
		}

		/// <summary>
		/// Touch has stopped, test the menu item
		/// </summary>
		/// <param name="sender"></param>
		private void Menu_OnTouchUp(object sender, TouchEventArgs e)
		{
			// The Touch Events do not seem to work on some of our older touch panels
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			if (mouseDownSend != null && mouseDownSend.Equals(sender))
				TestNode(sender);
			mouseDownSend = null;
			e.Handled = true;
		}

		/// <summary>
		/// The menu item that received the last press
		/// </summary>
		private object mouseDownSend;

		private sealed class AllowedRegularityFilter
		{
			public IEnumerable<AssignerRegularity> AllowedRegularities;

			/// <summary>
			/// Checks whether the node belongs to an allowed regularity.
			/// </summary>
			/// <param name="menuListNode">The item.</param>
			/// <returns>True to add.</returns>
			internal bool ResolveTreeNode(MenuListNode menuListNode)
			{
				// Children are matched by their display text against the long label of each
				// allowed regularity, so a label change breaks the filter.
				return AllowedRegularities != null
						   ? AllowedRegularities.Select(r => AssignerRegularityHelper.LongLabel(r)).Contains(menuListNode.DisplayString)
						   : true;
			}
		}
	}
}
