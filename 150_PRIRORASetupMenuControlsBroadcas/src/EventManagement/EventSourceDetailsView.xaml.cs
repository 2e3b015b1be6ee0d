/*
 * Provides the code-behind for a WPF user control that edits the event source currently selected
 * in an EventManagerViewModel, which is supplied through a dependency property. Each handler first
 * checks that a data context and the needed selections exist. It then forwards the clicked
 * button's Checked state, or the menu item's bound value, to the selected event or event source
 * view model. The source-type menu applies a choice only when the press and the mouse-up or
 * touch-up come from the same item, tracked in one sender reference field. The property has no
 * change callback, so this control subscribes to nothing.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;
using PRIRORA.TempestUtils;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    /// <summary>
    /// Interaction logic for EventSourceDetailsView.xaml
    /// </summary>
    public partial class EventSourceDetailsView : UserControl
    {
        #region Fields
        public static readonly DependencyProperty EventManagerVmProperty = DependencyProperty.Register("EventManagerVm", typeof(EventManagerViewModel), typeof(EventSourceDetailsView), new PropertyMetadata(null));
        #endregion


        #region Properties
        public EventManagerViewModel EventManagerVm
        {
            get { return (EventManagerViewModel) GetValue(EventManagerVmProperty); }
            set { SetValue(EventManagerVmProperty, value); }
        }
        #endregion


        #region Constructors
        public EventSourceDetailsView()
        {
            InitializeComponent();
        }
        #endregion


        #region Methods
        /// <summary>
        /// Sets the type of the selected source on the selected event, keyed by that source's
        /// UniqueId. The item's DataContext is cast directly, so every item in this menu must be
        /// bound to an EventSourceType.
        /// </summary>
        private void DoEventSourceMenuItem_OnClick(object eventSourceMenuItemRef)
        {
            MenuItem menuItem = eventSourceMenuItemRef as MenuItem;
            if (DataContext != null)
            {
                if (EventManagerVm?.SelectedEventSourceViewModel?.EventSource != null &&
                    menuItem != null)
                {
                    EventManagerVm.SelectedEventViewModel.SetEventSourceType(EventManagerVm.SelectedEventSourceViewModel.EventSource.UniqueId, (EventSourceType)menuItem.DataContext);
                }
            }
        }


        /// <summary>
        /// Records the pressed item for the later same-item check.
        /// </summary>
        private void EventSourceTypeSelectMenuItem_OnPreviewMouseDown(object sender, RoutedEventArgs e)
        {
            _eventSenderRef = sender;
        }


        private void EventSourceTypeSelectMenuItem_OnTouchDown(object sender, TouchEventArgs e)
        {
            _eventSenderRef = sender;
        }


        /// <summary>
        /// This menu applies its choice on the preview mouse-up, not on Click. The reference is
        /// cleared afterwards whether or not the items matched.
        /// </summary>
        private void EventSourceTypeSelectMenuItem_OnPreviewMouseUp(object sender, RoutedEventArgs e)
        {
            if (_eventSenderRef != null &&
                _eventSenderRef.Equals(sender))
            {
                DoEventSourceMenuItem_OnClick(sender);
            }
            _eventSenderRef = null;
        }


        /// <summary>
        /// When ShouldHandleTouchEvents is false, the touch is left to the mouse path, which avoids
        /// applying the choice twice.
        /// </summary>
        private void EventSourceTypeSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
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
                DoEventSourceMenuItem_OnClick(sender);
            }
            _eventSenderRef = null;
        }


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
        /// The same handler serves both checking and unchecking. It sends a test request carrying
        /// the event id, the source id and the button's current Checked value.
        /// </summary>
        private void TestEventSourceButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            PriroraButton btn = sender as PriroraButton;
            if (DataContext != null)
            {
                if (EventManagerVm?.SelectedEventViewModel?.Event != null)
                {
                    if (EventManagerVm.SelectedEventSourceViewModel?.EventSource != null &&
                        btn != null)
                    {
                        EventManagerVm.SelectedEventSourceViewModel.Test(new TestEventSourceValueEventArgs
                            (EventManagerVm.SelectedEventViewModel.Event.UniqueId, EventManagerVm.SelectedEventSourceViewModel.EventSource.UniqueId, btn.Checked));
                    }
                }
            }
        }


        /// <summary>
        /// Example: an unchecked button with a selected tally-capable source whose UniqueId is 7
        /// calls SetEventTallySourceId(7). A checked button, a missing source, or a source that
        /// cannot be tally passes int.MinValue in place of an id.
        /// </summary>
        private void EventTallyButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (EventManagerVm?.SelectedEventViewModel?.Event != null)
                {
                    PriroraButton btn = sender as PriroraButton;
                    if (btn != null)
                    {
                        if (!btn.Checked &&
                            EventManagerVm.SelectedEventSourceViewModel?.EventSource != null &&
                            EventManagerVm.SelectedEventSourceViewModel.EventSource.EventSourceCanBeTally)
                        {
                            EventManagerVm.SelectedEventViewModel.SetEventTallySourceId(EventManagerVm.SelectedEventSourceViewModel.EventSource.UniqueId);
                        }
                        else
                        {
                            EventManagerVm.SelectedEventViewModel.SetEventTallySourceId(int.MinValue);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Passes the inverse of the button's Checked value. For example, Checked false sends true
        /// to SetEventIgnoresSourceState.
        /// </summary>
        private void IgnoreSourceStateButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (EventManagerVm?.SelectedEventViewModel?.Event != null)
                {
                    if (EventManagerVm.SelectedEventSourceViewModel?.EventSource != null)
                    {
                        PriroraButton btn = sender as PriroraButton;
                        if (btn != null)
                        {
                            EventManagerVm.SelectedEventSourceViewModel.SetEventIgnoresSourceState(!btn.Checked);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Also passes the inverse of Checked, so Checked true sends false to
        /// SetEventSourceDisabled.
        /// </summary>
        private void DisableButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                if (EventManagerVm?.SelectedEventViewModel?.Event != null)
                {
                    if (EventManagerVm.SelectedEventSourceViewModel?.EventSource != null)
                    {
                        PriroraButton btn = sender as PriroraButton;
                        if (btn != null)
                        {
                            EventManagerVm.SelectedEventSourceViewModel.SetEventSourceDisabled(!btn.Checked);
                        }
                    }
                }
            }
        }
        #endregion


        #region Menu item sender references
        /// <summary>
        /// Holds the source-type menu item pressed by mouse or touch until the matching release;
        /// null means no press is pending.
        /// </summary>
        private object _eventSenderRef;
        #endregion
    }
}
