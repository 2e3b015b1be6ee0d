/*
 * Code-behind for a fader event settings view whose DataContext is expected to be an
 * IFaderEventModuleSettings. A menu button lazily builds a touch context menu from the settings'
 * functions menu, preselects the node matching the current regularity and regular, and opens it to
 * the right. Clicking a node with children opens a nested menu, while a leaf sends the chosen
 * function and closes every menu opened so far. A text box maps a typed display number back to a
 * regular and sends it, or restores the current value when no mapping exists.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.GUIUtils.Validation;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Events.CommonSettings;
using PRIRORA.ViewModel.MenuLists;
using PRIRORA.WpfCustomControls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings
{
	public partial class FaderEventSettings
	{
		#region Fields

		/// <summary>
		/// Set only while RefreshRegularFromDataContext writes the text box, so
		/// RegularTextBox_OnTextChanged does not treat that text as a user edit and send it back.
		/// </summary>
		private bool _regularInitialized;
		/// <summary>
		/// Holds every menu opened through OpenContextMenu, root and nested; CloseAllContextMenus
		/// pops them, closing the most recently opened first.
		/// </summary>
		private readonly Stack<ContextMenu> _openedContextMenus = new Stack<ContextMenu>();

		#endregion

		#region Constructors

		public FaderEventSettings()
		{
			InitializeComponent();
		}

		#endregion

		#region Dependency Properties

		public static readonly DependencyProperty IgnoreRegularLabelProperty =
		    DependencyProperty.Register("IgnoreRegularLabel", typeof (string), typeof (FaderEventSettings), new PropertyMetadata("Ignore Regular"));

		public string IgnoreRegularLabel
		{
			get { return (string) GetValue(IgnoreRegularLabelProperty); }
			set { SetValue(IgnoreRegularLabelProperty, value); }
		}

		#endregion

		#region Helper Methods

		public void RefreshRegularFromDataContext(AssignerRegularity regularity, int regular)
		{
			_regularInitialized = true;

			regularityRegularValidationRule.Regularity = regularity;
			var regularNumber = PathNumMapViewer.TheViewer.GetDisplayNumber(regularity, regular);
			// A display number of -1 is shown as "-", which the text handler later fails to parse
			// and ignores.
			regularTextBox.Text = regularNumber == -1 ? "-" : regularNumber.ToString();

			_regularInitialized = false;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Handles a menu closing on its own, such as a click elsewhere: the handler is detached
		/// and the owner's ContextMenu cleared, so the next button click builds a new menu.
		/// </summary>
		private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
		{
			var contextMenu = sender as ContextMenu;
			var owner = contextMenu?.PlacementTarget as FrameworkElement;
			if (owner != null)
			{
				CloseContextMenu(owner);
			}
		}

		private void OpenContextMenu(ContextMenu contextMenu, UIElement placementTarget)
		{
			contextMenu.PlacementTarget = placementTarget;
			contextMenu.Placement = PlacementMode.Right;
			_openedContextMenus.Push(contextMenu);
			contextMenu.IsOpen = true;
		}

		private void CreateContextMenu(FrameworkElement owner)
		{
			PriroraAssert.Assert(owner != null);
			var context = DataContext as IFaderEventModuleSettings;
			if (context == null)
			{
				return;
			}


			// The menu's items come from AssembleFunctionsMenu at creation time; the Closed
			// handler links it back to CloseContextMenu.
			owner.ContextMenu = new TouchContextMenu {DataContext = context.AssembleFunctionsMenu()};
			if(owner.ContextMenu != null)
				owner.ContextMenu.Closed += ContextMenu_OnClosed;
		}

		private void CloseContextMenu(FrameworkElement owner)
		{
			PriroraAssert.Assert(owner != null);
			PriroraAssert.Assert(owner.ContextMenu != null);

			owner.ContextMenu.Closed -= ContextMenu_OnClosed;
			owner.ContextMenu.IsOpen = false;
			owner.ContextMenu = null;
		}

		private void CloseAllContextMenus()
		{
			while (_openedContextMenus.Count > 0)
			{
				var contextMenu = _openedContextMenus.Pop();
				if (contextMenu != null)
					contextMenu.IsOpen = false;
			}
		}
		#endregion

		#region Event Handling

		/// <summary>
		/// Matches function nodes whose function id has the same regularity and regular as the
		/// current settings, so the active function appears selected when the menu opens.
		/// </summary>
		private sealed class FunctionNodeMatcher
		{
			public IFaderEventModuleSettings Settings;
			public System.Func<MenuListNode, bool> Predicate;

			public bool ResolveTreeNode(MenuListNode node)
			{
				var treeNode = node as FunctionMenuListNode;
				if (treeNode != null)
				{
					NetworkFunctionId functionId = treeNode.Item.GetFunctionId();
					if (functionId.Regularity == Settings.Regularity && functionId.Regular == Settings.Regular)
					{
						return true;
					}
				}
				return false;
			}
		}

		private void MenuButton_Click(object sender, RoutedEventArgs e)
		{
			var dataContext = DataContext as IFaderEventModuleSettings;
			if (dataContext == null)
			{
				return;
			}

			var owner = sender as PriroraButton;
			if (owner == null)
			{
				return;
			}

			// Toggle: the first click creates the menu, a click while it is open closes it, and
			// otherwise the existing menu is reopened.
			if (owner.ContextMenu == null)
			{
				CreateContextMenu(owner);
			}
			else if (owner.ContextMenu.IsOpen)
			{
				CloseContextMenu(owner);
				return;
			}

			PriroraAssert.Assert(owner.ContextMenu != null);
			var menus = owner.ContextMenu.DataContext as IEnumerable<MenuListNode>;
			if (menus != null)
			{
				var menuIsChecked = false;

				var matcher = new FunctionNodeMatcher{Settings = dataContext};

				// Old selections are cleared in every top-level node, but the search runs only
				// until one node reports a match.
				foreach (var menuListNode in menus)
				{
					menuListNode.RemoveSelections();
					if (!menuIsChecked)
					{
						// The predicate delegate is created on first use and then reused for the
						// remaining nodes.
						menuIsChecked |= menuListNode.FindAndSelectMenuItem(matcher.Predicate ?? (matcher.Predicate = matcher.ResolveTreeNode));
					}
				}
			}
			OpenContextMenu(owner.ContextMenu, owner);
		}

		private void MenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			var menuItem = sender as MenuItem;
			if(menuItem==null)
				return;

			var node = menuItem.DataContext as MenuListNode;
			var functionNode = menuItem.DataContext as FunctionMenuListNode;
			if (node == null)
			{
				return;
			}
			if (node.HasSubMenu)
			{
				// StaysOpenOnClick keeps the parent open while a nested menu listing the node's
				// children opens beside this item.
				menuItem.StaysOpenOnClick = true;
				var newContextMenu = menuItem.ContextMenu = new TouchContextMenu();
				var contextMenu = newContextMenu;
				contextMenu.DataContext = node.ReadOnlyChildren;
				OpenContextMenu(contextMenu, menuItem);
				menuItem.IsSubmenuOpen = true;
				contextMenu.StaysOpen = false;
			}
			else
			{
				var dataContext = DataContext as IFaderEventModuleSettings;
				if (dataContext != null)
				{
					dataContext.SendNewSettingsFromMenuNode(functionNode);
					node.IsSelected = true;
					CloseAllContextMenus();
				}
			}
		}

		private void MenuItem_OnTouchUp(object sender, RoutedEventArgs e)
		{
			// A touch release acts as a click only when ProcessUtil.ShouldHandleTouchEvents is
			// set.
			if (!ProcessUtil.ShouldHandleTouchEvents)
				return;

			MenuItem_OnClick(sender, e);
		}

		private void RegularTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (_regularInitialized)
				return;
			var fader = DataContext as IFaderEventModuleSettings;
			var regularTextBox = sender as PriroraTextBox;
			int regularText;
			// Text that is not an integer, such as "-" or an empty box, becomes -1 and nothing is
			// sent.
			if (regularTextBox == null || !int.TryParse(regularTextBox.Text, out regularText))
				regularText = -1;
			if (fader != null && regularText >= 0)
			{
				// For example, typing 12 sends the regular that GetRegular maps 12 to; if it maps
				// to nothing, the box is refreshed back to the current regular with the
				// suppression flag set.
				var currentRegular = PathNumMapViewer.TheViewer.GetRegular(fader.Regularity, regularText);
				if (currentRegular != null)
				{
					fader.SendNewSettingsFromNewRegular((int) currentRegular);
				}
				else
				{
					RefreshRegularFromDataContext(fader.Regularity, fader.Regular);
				}
			}
		}

		private void IgnoreRegularButton_OnClick(object sender, RoutedEventArgs e)
		{
			var fader = DataContext as IFaderEventModuleSettings;
			if (fader != null)
			{
				fader.SendNewSettingsFromTogglingIgnoreRegular();
			}
		}

		#endregion
	}
}
