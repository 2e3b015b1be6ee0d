/*
 * Code-behind for the event manager screen: a click or tap on an EventListItemView becomes
 * SetSelectedEvent, and the selected event, source and destination are kept scrolled into view.
 * The view subscribes to the view model's three selection-changed events and caches the subscribed
 * instance in _eventManagerViewModel. It attaches on load, detaches on unload, and detaches then
 * reattaches on a DataContext change. Each scroll handler reads the current DataContext rather
 * than the cached field and does nothing when the selection is null. Sources and destinations sit
 * in list boxes built from a data template, so they are looked up by name each time the selection
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    public partial class EventManagerView
    {
        /// <summary>
        /// The instance the handlers are attached to. It is kept apart from the DataContext-based
        /// property so the old instance can still be unsubscribed after DataContext has changed.
        /// </summary>
        private EventManagerViewModel _eventManagerViewModel;

        public EventManagerView()
        {
            InitializeComponent();
        }

        #region Private Methods

        /// <summary>
        /// Read afresh from DataContext on every access; null when DataContext is not an
        /// EventManagerViewModel.
        /// </summary>
        private EventManagerViewModel EventManagerViewModel => DataContext as EventManagerViewModel;

        private void AttachToEventManager()
        {
            // The null check on the cached field stops repeated Loaded events from adding the
            // handlers twice.
            if (EventManagerViewModel != null && _eventManagerViewModel == null)
            {
                _eventManagerViewModel = EventManagerViewModel;

                _eventManagerViewModel.SelectedEventChanged += EventManagerViewModel_SelectedEventChanged;
                _eventManagerViewModel.SelectedEventSourceChanged += EventManagerViewModel_SelectedEventSourceChanged;
                _eventManagerViewModel.SelectedEventDestinationChanged +=
                    EventManagerViewModel_SelectedEventDestinationChanged;
            }
        }

        private void DetachFromEventManager()
        {
            if (_eventManagerViewModel != null)
            {
                // Handlers are removed in the reverse order of attachment.
                _eventManagerViewModel.SelectedEventDestinationChanged -=
                    EventManagerViewModel_SelectedEventDestinationChanged;
                _eventManagerViewModel.SelectedEventSourceChanged -= EventManagerViewModel_SelectedEventSourceChanged;
                _eventManagerViewModel.SelectedEventChanged -= EventManagerViewModel_SelectedEventChanged;

                _eventManagerViewModel = null;
            }
        }

#endregion

        #region EventHandlers

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // Detaching first lets a new view model replace the old one, since
            // AttachToEventManager does nothing while a view model is cached.
            DetachFromEventManager();
            AttachToEventManager();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AttachToEventManager();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DetachFromEventManager();
        }

        private void EventManagerViewModel_SelectedEventChanged(object sender, EventArgs e)
        {
            if (DataContext is EventManagerViewModel eventManagerVm)
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                var eventVm = eventManagerVm.SelectedEventViewModel?.Event;
                if (eventVm != null)
                {
                    // Scrolls the event list to the selected Event object, the same object a row
                    // uses as its DataContext.
                    EventsListBox.ScrollIntoView(eventVm);
                }
            }
        }

        private void EventManagerViewModel_SelectedEventSourceChanged(object sender, EventArgs e)
        {
            if (DataContext is EventManagerViewModel eventManagerVm)
            {
                var eventSource = eventManagerVm.SelectedEventSourceViewModel?.EventSource;
                if (eventSource != null)
                {
                    // The sources list box is created from SelectedEventPresenter's
                    // ContentTemplate, so it has no field here. It is found by name on the
                    // ContentPresenter that holds the applied template. If that presenter (none
                    // before the view is loaded) or list box is not found, no scrolling happens.
                    var eventDetailsContentPresenter = VisualTreeHelper.GetChildrenCount(SelectedEventPresenter) > 0
                        ? VisualTreeHelper.GetChild(SelectedEventPresenter, 0) as ContentPresenter
                        : null;
                    if (eventDetailsContentPresenter != null)
                    {
                        var sourcesListBox = SelectedEventPresenter.ContentTemplate.FindName("SourcesListBox", eventDetailsContentPresenter) as PriroraListBox;
                        sourcesListBox?.ScrollIntoView(eventSource);
                    }
                }
            }
        }

        private void EventManagerViewModel_SelectedEventDestinationChanged(object sender, EventArgs e)
        {
            if (DataContext is EventManagerViewModel eventManagerVm)
            {
                var eventDestination = eventManagerVm.SelectedEventDestinationViewModel?.EventDestination;
                if (eventDestination != null)
                {
                    // Same template lookup as for sources, using the name DestinationsListBox;
                    // nothing scrolls if the presenter or the list box is not found.
                    var eventDetailsContentPresenter = VisualTreeHelper.GetChildrenCount(SelectedEventPresenter) > 0
                        ? VisualTreeHelper.GetChild(SelectedEventPresenter, 0) as ContentPresenter
                        : null;
                    if (eventDetailsContentPresenter != null)
                    {
                        var destinationsListBox = SelectedEventPresenter.ContentTemplate.FindName("DestinationsListBox", eventDetailsContentPresenter) as PriroraListBox;
                        destinationsListBox?.ScrollIntoView(eventDestination);
                    }
                }
            }
        }

        /// <summary>
        /// The selected id comes from the row's DataContext. A sender that is not an
        /// EventListItemView, or a row without an Event, changes nothing.
        /// </summary>
        private void SelectEvent(EventListItemView itemView)
        {
            if (itemView != null && DataContext is EventManagerViewModel eventManagerVm)
            {
                if (itemView.DataContext is Event eventVm)
                {
                    eventManagerVm.ListViewModel.SetSelectedEvent(eventVm.UniqueId);
                }
            }
        }

        private void EventListItem_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SelectEvent(sender as EventListItemView);
        }

        private void EventListItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // When ShouldHandleTouchEvents is false, touch-up is ignored and selection comes only
            // from the mouse-up handler.
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            SelectEvent(sender as EventListItemView);
        }

        #endregion
    }
}
