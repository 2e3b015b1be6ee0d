/*
 * Code-behind for one row of an event list; the row's DataContext is an Event. Clicks on a source,
 * a destination or the row's edit button become calls on the EventManagerVm supplied through a
 * dependency property. Each call passes the event's UniqueId, together with the clicked item's
 * UniqueId where there is one. A click does nothing when the view model is missing, the row is not
 * an Event, or the clicked element carries the wrong data type.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    public partial class EventListItemView
    {
        /// <summary>
        /// Registered so the owning view can bind its manager view model to each row; the default
        /// is null, which turns every handler here into a no-op.
        /// </summary>
        public static readonly DependencyProperty EventManagerVmProperty =
            DependencyProperty.Register(
                nameof(EventManagerVm),
                typeof(EventManagerViewModel),
                typeof(EventListItemView),
                new PropertyMetadata(default(EventManagerViewModel)));

        public EventManagerViewModel EventManagerVm
        {
            get { return (EventManagerViewModel) GetValue(EventManagerVmProperty); }
            set { SetValue(EventManagerVmProperty, value); }
        }

        /// <summary>
        /// Bindable selection flag, false by default.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(
                nameof(IsSelected),
                typeof(bool),
                typeof(EventListItemView),
                new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public EventListItemView()
        {
            InitializeComponent();
        }

#region Event Handlers

        /// <summary>
        /// Two ids are needed: the row's DataContext gives the event and the clicked element's
        /// DataContext gives the source. For example, event 4 with source 9 becomes
        /// SetSelectedEventSource(4, 9).
        /// </summary>
        private void SelectEventSource(FrameworkElement element)
        {
            if (DataContext is Event e && element != null)
            {
                if (EventManagerVm != null && element.DataContext is EventSource eventSource)
                {
                    EventManagerVm.ListViewModel.SetSelectedEventSource(e.UniqueId, eventSource.UniqueId);
                }
            }
        }

        private void EventSource_OnClick(object sender, RoutedEventArgs e)
        {
            SelectEventSource(sender as FrameworkElement);
        }

        /// <summary>
        /// Same checks as SelectEventSource, but it expects an EventDestination on the clicked
        /// element.
        /// </summary>
        private void SelectEventDestination(FrameworkElement element)
        {
            if (DataContext is Event e && element != null)
            {
                if (EventManagerVm != null && element.DataContext is EventDestination eventDestination)
                {
                    EventManagerVm.ListViewModel.SetSelectedEventDestination(e.UniqueId, eventDestination.UniqueId);
                }
            }
        }

        private void EventDestination_OnClick(object sender, RoutedEventArgs e)
        {
            SelectEventDestination(sender as FrameworkElement);
        }

        /// <summary>
        /// The Event is read from the button's own DataContext rather than the row's;
        /// ToggleEditingEvent is skipped when EventManagerVm is null.
        /// </summary>
        private void EventRowEditButton_OnClick(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is Event eventVm)
            {
                EventManagerVm?.ToggleEditingEvent(eventVm.UniqueId);
            }
        }

#endregion
    }
}
