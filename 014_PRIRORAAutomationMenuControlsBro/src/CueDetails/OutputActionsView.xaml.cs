/*
 * Routes button and menu presses in the output actions panel to the OutputActionsViewModel held in
 * DataContext, and does nothing when DataContext is any other type. Fire point menu items carry a
 * CueOutputActionFirePoint in CommandParameter, and both the click and touch-up paths pass it
 * through ApplyFirePoint. ApplyFirePoint drops None and values equal to the current fire point.
 * The touch path also checks ProcessUtil.ShouldHandleTouchEvents and closes the owning ContextMenu
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.CueDetails
{
    /// <summary>
    /// Interaction logic for OutputActionsView.xaml
    /// </summary>
    public partial class OutputActionsView
    {
		public OutputActionsView()
		{
			InitializeComponent();
		}

		private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
		{
			if (sender is Button btn)
			{
				// Placement and target are set on every press so the menu opens to the right of
				// whichever button was pressed. Toggling IsOpen means a second press closes an
				// open menu.
				btn.ContextMenu.Placement = PlacementMode.Right;
				btn.ContextMenu.PlacementTarget = btn;
				btn.ContextMenu.IsOpen = !btn.ContextMenu.IsOpen;
			}
		}

		private void ArmedButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is OutputActionsViewModel)
			{
				((OutputActionsViewModel) DataContext).ToggleArmed();
			}
		}

		private void OneShotButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is OutputActionsViewModel)
			{
				((OutputActionsViewModel) DataContext).ToggleOneShot();
			}
		}


		private void ApplyButton_OnClick(object sender, RoutedEventArgs e)
		{
			if (DataContext is OutputActionsViewModel)
			{
				((OutputActionsViewModel) DataContext).ApplySettings();
			}
		}

		private void ApplyFirePoint(CueOutputActionFirePoint newFirePoint)
		{
			// None means no choice was made, and a value equal to CurrentActionFirePoint is
			// skipped. For example, choosing the fire point that is already current makes no
			// SetFirePoint call.
			if (newFirePoint != CueOutputActionFirePoint.None && DataContext is OutputActionsViewModel && newFirePoint != ((OutputActionsViewModel) DataContext).CurrentActionFirePoint)
			{
				((OutputActionsViewModel) DataContext).SetFirePoint(newFirePoint);
			}
		}

		private void FirePointMenuItem_OnClick(object sender, RoutedEventArgs e)
		{
			if (sender is MenuItem menuItem)
			{
				// firePoint starts as None, so a menu item whose CommandParameter is not a fire
				// point leads to no change.
				var firePoint = CueOutputActionFirePoint.None;
				var context = menuItem.CommandParameter;
				if (context is CueOutputActionFirePoint)
				{
					//If the item the user selected was a CueOutputActionFirePoint object, pull that out as the source of truth.
					firePoint = (CueOutputActionFirePoint) context;
					ApplyFirePoint(firePoint);
				}
			}
		}

		private void FirePointMenuItem_OnTouchUp(object sender, TouchEventArgs e)
		{

			// When touch handling is off, this returns before applying anything or closing the
			// menu.
			if (!ProcessUtil.ShouldHandleTouchEvents)
			{
				return;
			}

			if (sender is MenuItem menuItem) 
			{
				var firePoint = CueOutputActionFirePoint.None;
				var context = menuItem.CommandParameter;
				if (context is CueOutputActionFirePoint)
				{
					//If the item the user selected was a CueOutputActionFirePoint object, pull that out as the source of truth.
					firePoint = (CueOutputActionFirePoint) context;
					ApplyFirePoint(firePoint);
				}

				// The menu is closed only when the item's direct Parent is a ContextMenu. An item
				// nested under another MenuItem leaves its menu open here.
				var parent = menuItem.Parent as ContextMenu;
				if (parent != null)
				{
					parent.IsOpen = false;
				}
			}
		}
	}
}
