/*
 * Provides the code-behind for a WPF user control that edits the event currently selected in an
 * EventManagerViewModel, which is supplied through a dependency property. When that property
 * changes, the control moves its subscriptions from the old view model to the new one. Both the
 * selection-changed and the event-updated notifications then write the selected event's name into
 * a text box that is found inside a data template. Button handlers page the source and destination
 * list boxes left or right, forward clicked sources and destinations by unique id, and toggle
 * detail editing. The event-type and trigger-type menu items apply a choice only when the press
 * and the click or touch release come from the same item, and a touch release also closes the
 * enclosing context menu.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    /// <summary>
    /// Interaction logic for EventDetailsView.xaml
    /// </summary>
    public partial class EventDetailsView : UserControl
    {
        #region Fields
        /// <summary>
        /// Registered with a change callback, so OnEventManagerVmChanged runs each time the bound
        /// view model is replaced, including when it is set to or from null.
        /// </summary>
        public static readonly DependencyProperty EventManagerVmProperty = DependencyProperty.Register("EventManagerVm", typeof(EventManagerViewModel), typeof(EventDetailsView), new PropertyMetadata(null, (d, e) => (d as EventDetailsView)?.OnEventManagerVmChanged(e)));
        #endregion


        #region Properties
        public EventManagerViewModel EventManagerVm
        {
            get { return (EventManagerViewModel) GetValue(EventManagerVmProperty); }
            set { SetValue(EventManagerVmProperty, value); }
        }
        #endregion


        #region Constructors
        public EventDetailsView()
        {
            InitializeComponent();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Detaches from the old view model before attaching to the new one, so a replaced view
        /// model no longer triggers refreshes here. The EventUpdated subscription is made on
        /// whichever SelectedEventViewModel object the view model holds at the moment this runs.
        /// </summary>
        private void OnEventManagerVmChanged(DependencyPropertyChangedEventArgs obj)
        {
            EventManagerViewModel oldVm = obj.OldValue as EventManagerViewModel;
            if (oldVm != null)
            {
                oldVm.SelectedEventViewModel.EventUpdated -= EventManager_SelectedEventUpdated;
                oldVm.SelectedEventChanged -= EventManager_SelectedEventChanged;
            }

            EventManagerViewModel newVm = obj.NewValue as EventManagerViewModel;
            if (newVm != null)
            {
                newVm.SelectedEventChanged += EventManager_SelectedEventChanged;
                newVm.SelectedEventViewModel.EventUpdated += EventManager_SelectedEventUpdated;
            }
        }


        /// <summary>
        /// Writes the selected event's name straight into EventNameTextBox, which lives inside the
        /// type-specific presenter's data template and so has no field of its own. If the template
        /// is missing, or it has no text box with that name, nothing is written.
        /// </summary>
        private void UpdateReference()
        {
            // Before the presenter has been loaded it has no visual child, and the refresh is skipped.
            ContentPresenter cp = VisualTreeHelper.GetChildrenCount(this.EventNameTypeSpecificPresenter) > 0
                ? VisualTreeHelper.GetChild(this.EventNameTypeSpecificPresenter, 0) as ContentPresenter
                : null;
            if (cp != null)
            {
                // Applies the template first so that its named elements exist before FindName
                // looks them up.
                cp.ApplyTemplate();
                
                DataTemplate dataTemplate = EventNameTypeSpecificPresenter.ContentTemplate;
                if (dataTemplate != null)
                {
                    PriroraTextBox tb = dataTemplate.FindName("EventNameTextBox", cp) as PriroraTextBox;
                    if (tb != null)
                    {
                        // EventManagerVm is not checked for null here, because both callers are
                        // handlers that are only attached while a view model is set.
                        tb.Text = EventManagerVm.SelectedEventViewModel.Event.Name;
                    }
                }
            }
        }


        private void EventManager_SelectedEventUpdated(object sender, System.EventArgs e)
        {
            UpdateReference();
        }


        private void EventManager_SelectedEventChanged(object sender, System.EventArgs e)
        {
            UpdateReference();
        }


        /// <summary>
        /// Moves the list box's scroll viewer back by one page, and does nothing when the list box
        /// or its ScrollViewer is null.
        /// </summary>
        private static void ScrollOptionsListBoxLeft(PriroraListBox priroraListBox)
        {
            if (priroraListBox != null &&
                priroraListBox.ScrollViewer != null)
            {
                priroraListBox.ScrollViewer.PageLeft();
            }
        }


        /// <summary>
        /// Moves the list box's scroll viewer forward by one page, under the same null guards as
        /// the left scroll.
        /// </summary>
        private static void ScrollOptionsListBoxRight(PriroraListBox priroraListBox)
        {
            if (priroraListBox != null &&
                priroraListBox.ScrollViewer != null)
            {
                priroraListBox.ScrollViewer.PageRight();
            }
        }


        /// <summary>
        /// The arrow button sits inside a data template, so its TemplatedParent is the
        /// ContentPresenter that applied that template. The list box is then looked up by name in
        /// the same template instance, which keeps each button paired with its own list. If the
        /// sender is not such an element, the lookup yields null and the scroll does nothing.
        /// </summary>
        private void Sources_PrevButtonClick(object sender, RoutedEventArgs e)
        {
            ContentPresenter cp = (sender as FrameworkElement)?.TemplatedParent as ContentPresenter;
            ScrollOptionsListBoxLeft(cp?.ContentTemplate.FindName("SourcesListBox", cp) as PriroraListBox);
        }


        private void Sources_NextButtonClick(object sender, RoutedEventArgs e)
        {
            ContentPresenter cp = (sender as FrameworkElement)?.TemplatedParent as ContentPresenter;
            ScrollOptionsListBoxRight(cp?.ContentTemplate.FindName("SourcesListBox", cp) as PriroraListBox);
        }


        private void Dests_PrevButtonClick(object sender, RoutedEventArgs e)
        {
            ContentPresenter cp = (sender as FrameworkElement)?.TemplatedParent as ContentPresenter;
            ScrollOptionsListBoxLeft(cp?.ContentTemplate.FindName("DestinationsListBox", cp) as PriroraListBox);
        }


        private void Dests_NextButtonClick(object sender, RoutedEventArgs e)
        {
            ContentPresenter cp = (sender as FrameworkElement)?.TemplatedParent as ContentPresenter;
            ScrollOptionsListBoxRight(cp?.ContentTemplate.FindName("DestinationsListBox", cp) as PriroraListBox);
        }


        /// <summary>
        /// Uses only the clicked element's DataContext. If it is an EventSource, its UniqueId
        /// becomes the selected source; any other context is ignored.
        /// </summary>
        private void OnEventSourceClick(FrameworkElement sourceBtn)
        {
            if (DataContext != null &&
                sourceBtn != null &&
                EventManagerVm != null)
            {
                if (sourceBtn.DataContext is EventSource currEventSource)
                {
                    EventManagerVm.SelectedEventViewModel.SetSelectedEventSource
                        (currEventSource.UniqueId);
                }
            }
        }


        private void EventSource_OnClick(object sender, RoutedEventArgs e)
        {
            OnEventSourceClick(sender as FrameworkElement);
        }


        /// <summary>
        /// Mirrors the source click for destinations, selecting an EventDestination by its
        /// UniqueId.
        /// </summary>
        private void OnEventDestinationClick(FrameworkElement destBtn)
        {
            if (DataContext != null &&
                destBtn != null &&
                EventManagerVm != null)
            {
                if (destBtn.DataContext is EventDestination dest)
                {
                    EventManagerVm.SelectedEventViewModel.SetSelectedEventDestination
                        (dest.UniqueId);
                }
            }
        }


        private void EventDestination_OnClick(object sender, RoutedEventArgs e)
        {
            OnEventDestinationClick(sender as FrameworkElement);
        }


        /// <summary>
        /// The menu item's DataContext is cast directly to EventType, so every item wired to this
        /// handler must be bound to an EventType value.
        /// </summary>
        private void DoEventMenuItem_OnClick(object eventMenuItem)
        {
            MenuItem menuItem = eventMenuItem as MenuItem;
            if (DataContext != null &&
                EventManagerVm != null &&
                menuItem != null)
            {
                EventManagerVm.SelectedEventViewModel.SetEventType((EventType)menuItem.DataContext);
            }
        }


        /// <summary>
        /// Records which item was pressed, so that OnClick and OnTouchUp can require the release to
        /// happen on that same item.
        /// </summary>
        private void EventTypeSelectMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _eventSenderRef = sender;
        }


        private void EventTypeSelectMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            _eventSenderRef = sender;
        }


        /// <summary>
        /// A click whose press began on a different item, or whose press was never recorded, is
        /// dropped. The reference is cleared afterwards in every case, so a stale press cannot
        /// match a later click.
        /// </summary>
        private void EventTypeSelectMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_eventSenderRef != null &&
                _eventSenderRef.Equals(sender))
            {
                DoEventMenuItem_OnClick(sender);
            }
            _eventSenderRef = null;
        }


        /// <summary>
        /// When ShouldHandleTouchEvents is false, the touch is left to the normal click path, and
        /// handling it here as well would apply the selection twice. Otherwise this touch release
        /// applies the selection itself, under the same sender-matching rule as OnClick.
        /// </summary>
        private void EventTypeSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // force context menu closed due to nested selections not guaranteeing close on touch release
            ContextMenu contextMenu = (sender as MenuItem)?.FindVisualParent<ContextMenu>(1);
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                // automatic, don't double invoke click
                return;
            }

            if (_eventSenderRef != null &&
                _eventSenderRef.Equals(sender))
            {
                DoEventMenuItem_OnClick(sender);
            }
            _eventSenderRef = null;
        }


        /// <summary>
        /// Works the same way as the event-type path, but the item's DataContext is cast to
        /// EventTriggerType and passed to SetEventTriggerType.
        /// </summary>
        private void HandleEventMenuItem_OnClick(object eventTriggerMenuItem)
        {
            MenuItem menuItem = eventTriggerMenuItem as MenuItem;
            if (DataContext != null &&
                EventManagerVm != null &&
                menuItem != null)
            {
                EventManagerVm.SelectedEventViewModel.SetEventTriggerType((EventTriggerType)menuItem.DataContext);
            }
        }


        private void EventTriggerTypeSelectMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _eventTriggerSenderRef = sender;
        }


        private void EventTriggerTypeSelectMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            _eventTriggerSenderRef = sender;
        }


        private void EventTriggerTypeSelectMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            if (_eventTriggerSenderRef != null &&
                _eventTriggerSenderRef.Equals(sender))
            {
                HandleEventMenuItem_OnClick(sender);
            }
            _eventTriggerSenderRef = null;
        }

        private void EventTriggerTypeSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            // force context menu closed due to nested selections not guaranteeing close on touch release
            ContextMenu contextMenu = (sender as MenuItem)?.FindVisualParent<ContextMenu>(1);
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                // automatic, don't double invoke click
                return;
            }

            if (_eventTriggerSenderRef != null &&
                _eventTriggerSenderRef.Equals(sender))
            {
                HandleEventMenuItem_OnClick(sender);
            }
            _eventTriggerSenderRef = null;
        }


        /// <summary>
        /// Opens the button's own context menu to its right, anchored to that button, rather than
        /// at the pointer position.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button?.ContextMenu != null)
            {
                button.ContextMenu.Placement = PlacementMode.Right;
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }


        /// <summary>
        /// Each click flips CanEditDetails, so two clicks return it to its starting value.
        /// </summary>
        private void DetailEditButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null &&
                EventManagerVm != null)
            {
                EventManagerVm.CanEditDetails = !EventManagerVm.CanEditDetails;
            }
        }


        /// <summary>
        /// Every text change sends the box's full current text to SetEventName. This includes text
        /// written by UpdateReference if this handler is attached to that box.
        /// </summary>
        private void EventItemName_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            PriroraTextBox tb = sender as PriroraTextBox;
            if (DataContext != null &&
                EventManagerVm != null &&
                tb != null)
            {
                EventManagerVm.SelectedEventViewModel.SetEventName(tb.Text);
            }
        }
        #endregion


        #region Menu item sender references
        /// <summary>
        /// Holds the event-type menu item last pressed by mouse or touch until the matching click
        /// or touch release; null means no press is pending.
        /// </summary>
        private object _eventSenderRef;
        /// <summary>
        /// Holds the pending press for the trigger-type menu, kept apart from the event-type
        /// reference so that the two menus cannot match each other's presses.
        /// </summary>
        private object _eventTriggerSenderRef;
        #endregion
    }
}
