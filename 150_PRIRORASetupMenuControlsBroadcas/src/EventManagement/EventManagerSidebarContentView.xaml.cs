/*
 * Sidebar for edit mode: it deletes, duplicates or sets the enabled state of every event whose id
 * is in EditingEventIds. It also keeps DisableButton's checked state in step with that set. The
 * view model is cached in _eventManagerVm and subscribed to on load or on a DataContext change,
 * then unsubscribed on unload or before a new DataContext is attached. The view-model event
 * handlers and the delete, disable and duplicate buttons work on this cached instance, while the
 * edit button reads DataContext directly.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    public partial class EventManagerSidebarContentView
    {
        /// <summary>
        /// View model whose events are currently subscribed. It is null when detached, and while it
        /// is set AttachToEventManager will not subscribe again.
        /// </summary>
        private EventManagerViewModel _eventManagerVm;

        public EventManagerSidebarContentView()
        {
            InitializeComponent();
        }

        #region EventHandlers

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AttachToEventManager();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DetachFromEventManager();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching first moves the subscriptions from the old view model to the new one;
            // otherwise the null check in AttachToEventManager would keep the old one attached.
            DetachFromEventManager();
            AttachToEventManager();
        }

        private void AttachToEventManager()
        {
            if (DataContext is EventManagerViewModel eventManagerVm && _eventManagerVm == null)
            {
                eventManagerVm.EditingEventIdsChanged += EventManager_EditingEventIdsChanged;
                eventManagerVm.EventEnabledStateChanged += EventManager_EventEnabledStateChanged;

                _eventManagerVm = eventManagerVm;
            }
        }

        private void DetachFromEventManager()
        {
            if (_eventManagerVm != null)
            {
                _eventManagerVm.EventEnabledStateChanged -= EventManager_EventEnabledStateChanged;
                _eventManagerVm.EditingEventIdsChanged -= EventManager_EditingEventIdsChanged;

                _eventManagerVm = null;
            }
        }

        private void EventManager_EditingEventIdsChanged(object sender, EventArgs e)
        {
            UpdateDisableButtonState();
        }

        private void EventManager_EventEnabledStateChanged(object sender, IntValueEventArgs e)
        {
            // Only a change to an event that is being edited can alter the button, so changes to
            // other events are ignored.
            if ((e != null) && _eventManagerVm.EditingEventIds.Contains(e.IntValue))
            {
                UpdateDisableButtonState();
            }
        }

        private bool IsEventDisabled(int eventId)
        {
            var eventVm = _eventManagerVm.ListViewModel.EventWithUniqueId(eventId);
            // An id with no matching event counts as disabled: a null lookup becomes false through
            // the null coalescing, and the negation turns it into true.
            return !(eventVm?.IsEnabled ?? false);
        }

        private void UpdateDisableButtonState()
        {
            // The Count check is needed because All returns true on an empty set. For example, ids
            // {3, 5} with 3 disabled and 5 enabled give false, and an empty set also gives false.
            DisableButton.Checked = _eventManagerVm.EditingEventIds.Count > 0 &&
                                _eventManagerVm.EditingEventIds.All(IsEventDisabled);
        }

        private void EditButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is EventManagerViewModel eventManagerVm)
            {
                eventManagerVm.ToggleEditMode();
                // When the toggle turns edit mode off, the button state is not refreshed.
                if (eventManagerVm.IsEditModeOn)
                {
                    UpdateDisableButtonState();
                }
            }
        }

        private void DeleteButton_OnHoldReleased(object sender, RoutedEventArgs e)
        {
            var eventManager = _eventManagerVm;
            if (eventManager != null)
            {
                // ToList iterates a copy, so any change the delete and toggle calls make to
                // EditingEventIds does not disturb the loop; each id is deleted first and then
                // toggled.
                foreach (var id in eventManager.EditingEventIds.ToList())
                {
                    eventManager.ListViewModel.DeleteEvent(id);
                    eventManager.ToggleEditingEvent(id);
                }
            }
        }

        private void DisableButton_OnClick(object sender, RoutedEventArgs e)
        {
            var disableButton = sender as PriroraButton;
            var eventManager = _eventManagerVm;
            if ((disableButton != null) && (eventManager != null))
            {
                foreach (var id in eventManager.EditingEventIds.ToList())
                {
                    // Each editing event receives the button's current Checked value as the second
                    // argument of SetEventEnabled.
                    eventManager.ListViewModel.SetEventEnabled(id, disableButton.Checked);
                }
            }
        }

        private void DuplicateButton_OnClick(object sender, RoutedEventArgs e)
        {
            var disableButton = sender as PriroraButton;
            var eventManager = _eventManagerVm;
            if ((disableButton != null) && (eventManager != null))
            {
                // Duplicates each event in the editing set once, iterating over a copy of the ids.
                foreach (int id in eventManager.EditingEventIds.ToList())
                {
                    eventManager.ListViewModel.DuplicateEvent(id);
                }
            }
        }

#endregion
    }
}
