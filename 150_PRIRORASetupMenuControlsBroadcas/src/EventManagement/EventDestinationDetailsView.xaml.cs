/*
 * Code-behind for the event destination detail panel. It turns clicks on destination controls into
 * calls on the event manager view model held in the EventManagerVm dependency property.
 * Destination-type menu items apply a type only when press and release both land on the same item.
 * For that, the down handlers record the sender in one shared field, and the up handlers compare
 * against it and then clear it. The test toggle and the disable button pass their checked state to
 * the selected destination's view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    public partial class EventDestinationDetailsView
    {
        public EventDestinationDetailsView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty EventManagerVmProperty = DependencyProperty.Register(
            "EventManagerVm", typeof(EventManagerViewModel), typeof(EventDestinationDetailsView), new PropertyMetadata(default(EventManagerViewModel)));

        public EventManagerViewModel EventManagerVm
        {
            get { return (EventManagerViewModel)GetValue(EventManagerVmProperty); }
            set { SetValue(EventManagerVmProperty, value); }
        }

        /// <summary>
        /// The menu item that received the latest mouse or touch press; null when no press is
        /// pending, which also covers the up handlers clearing it.
        /// </summary>
        private object _lastSourceOfEventDestinationTypeSelectMenuItemTouch;

        /// <summary>
        /// Treats the menu item's DataContext as the chosen EventDestinationType and applies it to
        /// the selected destination, identified by its UniqueId. Nothing happens without a
        /// DataContext, a selected destination or a MenuItem sender.
        /// </summary>
        void ApplyEventDestinationType(object sender)
        {
            var item = sender as MenuItem;
            if (DataContext != null && EventManagerVm?.SelectedEventDestinationViewModel?.EventDestination != null && item != null)
                EventManagerVm.SelectedEventViewModel.SetEventDestinationType(EventManagerVm.SelectedEventDestinationViewModel.EventDestination.UniqueId, (EventDestinationType)item.DataContext);
        }

        private void EventDestinationTypeSelectMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _lastSourceOfEventDestinationTypeSelectMenuItemTouch = sender;
        }

        private void EventDestinationTypeSelectMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            _lastSourceOfEventDestinationTypeSelectMenuItemTouch = sender;
        }

        /// <summary>
        /// Example: pressing item A and releasing on item B fails the Equals check, so no type is
        /// applied, and the field is cleared either way.
        /// </summary>
        private void EventDestinationTypeSelectMenuItem_OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            if (_lastSourceOfEventDestinationTypeSelectMenuItemTouch != null && _lastSourceOfEventDestinationTypeSelectMenuItemTouch.Equals(sender))
            {
                ApplyEventDestinationType(sender);
            }
            _lastSourceOfEventDestinationTypeSelectMenuItemTouch = null;
        }

        /// <summary>
        /// The containing ContextMenu is closed first, so the menu shuts on touch release even when
        /// touch handling is off.
        /// </summary>
        private void EventDestinationTypeSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var contextMenu = menuItem?.FindVisualParent<ContextMenu>();
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }

            // Returning here skips clearing the recorded sender, so it stays set for the next up
            // handler.
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            if (_lastSourceOfEventDestinationTypeSelectMenuItemTouch != null && _lastSourceOfEventDestinationTypeSelectMenuItemTouch.Equals(sender))
            {
                ApplyEventDestinationType(sender);
            }
            _lastSourceOfEventDestinationTypeSelectMenuItemTouch = null;
        }

        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            // Places the menu to the right of the button and always sets IsOpen to true, so a
            // repeated click leaves it open rather than toggling it.
            if (sender is Button button && button.ContextMenu != null)
            {
                button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Sends the selected event's UniqueId, the selected destination's UniqueId and the
        /// button's current Checked state, so the test follows the toggle's on/off state.
        /// </summary>
        private void TestEventDestinationButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            var btn = sender as PriroraButton;
            if (DataContext != null && EventManagerVm?.SelectedEventViewModel?.Event != null && EventManagerVm.SelectedEventDestinationViewModel?.EventDestination != null && btn != null)
                EventManagerVm.SelectedEventDestinationViewModel.Test(
                    new TestEventDestinationValueEventArgs(EventManagerVm.SelectedEventViewModel.Event.UniqueId, EventManagerVm.SelectedEventDestinationViewModel.EventDestination.UniqueId, 
                        btn.Checked));
        }

        private void DisableButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && EventManagerVm?.SelectedEventViewModel?.Event != null  && EventManagerVm.SelectedEventDestinationViewModel?.EventDestination!=null)
            {
                if (sender is PriroraButton btn)
                {
                    // The value is inverted: a checked button means enabled, so Checked true
                    // passes disabled false.
                    EventManagerVm.SelectedEventDestinationViewModel.SetEventDestinationDisabled(!btn.Checked);
                }
            }
        }
    }
}
