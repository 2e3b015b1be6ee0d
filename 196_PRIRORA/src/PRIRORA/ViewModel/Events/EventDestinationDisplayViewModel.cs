/*
 * Holds the single destination the device currently reports and keeps it in the shared
 * destinations-by-id map handed in at construction. HandleDisplay is the entry point: destination
 * args either update the shown destination or swap to another one, and any other args clear it.
 * The EventDestination setter moves the SettingsChanged subscription to the new destination. As a
 * result, listeners of EventDestinationSettingsChanged hear both swaps and in-place settings
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// Display model that follows the destination the device selects. It keeps the shown
    /// destination in the id map and forwards configure and test requests through EventAssignerControl when
    /// one is set.
    /// </summary>
    public class EventDestinationDisplayViewModel : AssignerControlViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerVM.EventDestinationDisplayViewModel", SourceLevels.Warning);

        private EventDestination m_eventDestination;
        /// <summary>
        /// The caller's dictionary is stored by reference, so entries added or removed here are
        /// seen by every other holder of it.
        /// </summary>
        private readonly Dictionary<int, EventDestination> m_destinationsByUniqueId;

        public EventDestinationDisplayViewModel(Dictionary<int, EventDestination> destinationsByUniqueId)
        {
            m_destinationsByUniqueId = destinationsByUniqueId;
        }

        public event EventHandler EventDestinationChanged;

        private void RaiseEventDestinationChanged()
        {
            EventDestinationChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler EventDestinationSettingsChanged;

        private void RaiseEventDestinationSettingsChanged()
        {
            EventDestinationSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public EventDestination EventDestination
        {
            get { return m_eventDestination; }
            set
            {
                // Assigning the same instance does nothing. On a change, the handler moves from
                // the old destination to the new one. Then EventDestinationChanged,
                // EventDestinationSettingsChanged and PropertyChanged fire in that order, since a
                // new destination also brings new settings.
                if (value != m_eventDestination)
                {
                    if (m_eventDestination != null)
                    {
                        m_eventDestination.SettingsChanged -= HandleSettingsChanged;
                    }
                    m_eventDestination = value;
                    if (m_eventDestination != null)
                    {
                        m_eventDestination.SettingsChanged += HandleSettingsChanged;
                    }
                    RaiseEventDestinationChanged();
                    RaiseEventDestinationSettingsChanged();
                    OnPropertyChanged(nameof(EventDestination));
                }
            }
        }

        private void HandleSettingsChanged(object sender, EventArgs e)
        {
            RaiseEventDestinationSettingsChanged();
        }

        /// <summary>
        /// The request is dropped silently while no EventAssignerControl is set; the same holds for
        /// Test.
        /// </summary>
        public void Configure(ConfigureEventDestinationValueEventArgs e)
        {
            if (EventAssignerControl != null)
            {
                EventAssignerControl.Send(e);
            }
        }

        public void Test(TestEventDestinationValueEventArgs e)
        {
            if (EventAssignerControl != null)
            {
                EventAssignerControl.Send(e);
            }
        }

        /// <summary>
        /// Does nothing when no destination is shown, or when its Settings is null or not an
        /// EventDestinationSettings.
        /// </summary>
        public void SetEventDestinationDisabled(bool eventSourceDisabled)
        {
            if (EventDestination == null)
                return;

            if (EventDestination.Settings is EventDestinationSettings settings)
            {
                settings.SendNewSettingsAfterDisabledChanged(eventSourceDisabled);
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is EventDestinationValueEventArgs eventArgs)
            {
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "EventManager received event destination:");
                    var destinationSettingsArgs = eventArgs.Settings;
                    if (destinationSettingsArgs != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Destination {1}: {2}", destinationSettingsArgs.EventRoutingId, destinationSettingsArgs.ModuleRoutingId, "destinationSettingsArgs");
                    }
                }

                // Example: the shown destination has id 4 and args arrive for id 7. Id 7 is taken
                // from the map or created there and updated, then id 4 is disposed and removed
                // from the map before id 7 is shown. Args for id 4 just update it in place.
                int dictionaryKey = eventArgs.UniqueId;

                EventDestination currentEventDestination = EventDestination;
                if ((currentEventDestination == null) || (currentEventDestination.UniqueId != dictionaryKey))
                {
                    // Destinations missing from the map are created and stored there.
                    if (!m_destinationsByUniqueId.TryGetValue(dictionaryKey, out EventDestination nextEventDestination))
                    {
                        nextEventDestination = new EventDestination(dictionaryKey);
                        m_destinationsByUniqueId[dictionaryKey] = nextEventDestination;
                    }
                    // The next destination is updated before it is shown, so the change events
                    // fire with its settings already filled in.
                    nextEventDestination.UpdateFromEventArgs(eventArgs);

                    // The outgoing destination is disposed and removed from the shared map.
                    currentEventDestination?.Dispose();
                    if (currentEventDestination != null)
                        m_destinationsByUniqueId.Remove(currentEventDestination.UniqueId);
                    EventDestination = nextEventDestination;
                }
                else
                {
                    currentEventDestination.UpdateFromEventArgs(eventArgs);
                }
            }
            else
            {
                // Any non-destination args, including null, clear the display and drop the shown
                // destination from the shared map.
                if (EventDestination != null)
                    m_destinationsByUniqueId.Remove(EventDestination.UniqueId);
                EventDestination?.Dispose();
                EventDestination = null;
            }
        }
    }
}
