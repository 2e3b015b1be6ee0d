/*
 * Code-behind for a channel-strip side bar. It opens button context menus to the left of their
 * buttons, flips the Checked state of PriroraButton and HoldButton on click, and lets monitor and
 * DAW menu items choose what the pop-out shows. Mouse-click and touch-up handlers both go through
 * the shared SelectMonitorPanel and SelectDawPopout helpers. Each helper stores the chosen view
 * model on the StripsViewModel side bar and then makes sure the matching pop-out hold button is
 * checked. Touch handlers do nothing unless ProcessUtil.ShouldHandleTouchEvents is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using PRIRORA.ChannelView.Controls.Broadcast.Bank;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  using ViewModel = PRIRORA.UIFramework.ViewModel;
  /// <summary>
  /// Interaction logic for ChannelStripsSideBarContentView.xaml
  /// </summary>
  public partial class ChannelStripsSideBarContentView : UserControl
  {
    public ChannelStripsSideBarContentView()
    {
      InitializeComponent();
    }

    private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
    {
      if (sender is Button button)
      {
        // Placement and PlacementTarget are set before IsOpen, so the menu opens to the left of
        // the button that raised the event.
        button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
        button.ContextMenu.PlacementTarget = button;
        button.ContextMenu.IsOpen = true;
      }
    }

    private void PriroraButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (sender is PriroraButton button)
      {
        // These buttons keep no toggle state of their own here, so each click flips Checked by
        // hand.
        button.Checked = !button.Checked;
      }
    }

    private void HoldButtonOnClickToggle(object sender, RoutedEventArgs e)
    {
      if (sender is HoldButton button)
      {
        button.Checked = !button.Checked;
      }
    }
    private void SelectMonitorPanel(ViewModel monitorReference)
    {
      if (DataContext is StripsViewModel vm)
      {
        // If DataContext is not a StripsViewModel, the selection is dropped, but the pop-out
        // button below is still checked.
        vm.SideBar.Monitor.CurrentPanelViewModel = monitorReference;
      }

      // The toggle runs only when the button is unchecked, so picking a second monitor keeps the
      // pop-out open instead of flipping it closed.
      if (!PopOutMonitorButton.Checked)
      {
        // The toggle handler reads only its sender, so null event args are harmless here.
        HoldButtonOnClickToggle(PopOutMonitorButton, null);
      }
    }

    private void MonitorMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem menuItem)
      {
        if (menuItem.CommandParameter is ViewModel monitorReference)
        {
          SelectMonitorPanel(monitorReference);
        }
      }
    }

    private void MonitorMenuItem_OnTouchUp(object sender, TouchEventArgs e)
    {
      // When touch handling is off, the touch is left alone so that mouse-style click handling can
      // act on it instead.
      if (!ProcessUtil.ShouldHandleTouchEvents)
        return;

      if (sender is MenuItem menuItem)
      {
        if (menuItem.CommandParameter is ViewModel monitorReference)
        {
          SelectMonitorPanel(monitorReference);
          // The touch path closes the owning context menu itself once a panel has been chosen.
          if (menuItem.Parent is ContextMenu cm)
            cm.IsOpen = false;
        }
      }
    }

    private void SelectDawPopout(DawPopoutViewModel dawReference)
    {
      if (DataContext is StripsViewModel vm)
      {
        vm.SideBar.DawControlViewModel.SelectedDawViewModel = dawReference;
      }

      // This works like the monitor path: the DAW pop-out button is only ever switched on here,
      // never off.
      if (!PopOutDawButton.Checked)
      {
        HoldButtonOnClickToggle(PopOutDawButton, null);
      }
    }

    private void DawMenuItem_OnClick(object sender, RoutedEventArgs e)
    {
      if (sender is MenuItem menuItem)
      {
        if (menuItem.CommandParameter is DawPopoutViewModel dawReference)
        {
          SelectDawPopout(dawReference);
        }
      }
    }

    private void DawMenuItem_OnTouchUp(object sender, TouchEventArgs e)
    {
      if (!ProcessUtil.ShouldHandleTouchEvents)
        return;

      if (sender is MenuItem menuItem)
      {
        if (menuItem.CommandParameter is DawPopoutViewModel dawReference)
        {
          SelectDawPopout(dawReference);
          if (menuItem.Parent is ContextMenu cm)
            cm.IsOpen = false;
        }
      }
    }
  }
}
