/*
 * Mirrors one event received from the assigner and sends edit requests for it. Each Set, Add,
 * Delete and Select method only sends a request through EventAssignerControl, built from
 * Event.UniqueId. It does nothing when there is no control or no current event, and none of these
 * methods changes Event itself. Event is replaced or refreshed only in HandleDisplay, which runs
 * under eventLock. Afterwards it raises EventChanged when a different event, or none, is now held,
 * and EventUpdated when the same event was refreshed in place.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Diagnostics;

namespace PRIRORA.ViewModel.Events
{
    public class EventDisplayViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Verbose dumps in HandleDisplay are written only when this source's switch allows
        /// Verbose; the switch starts at Warning.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
            "EventManagerVM.EventDisplayViewModel", SourceLevels.Warning);

        /// <summary>
        /// Guards eventField. The Event setter and HandleDisplay both take this lock, and because
        /// Monitor locks are reentrant the setter can be called from inside HandleDisplay on the
        /// same thread.
        /// </summary>
        private readonly object eventLock = new object();
        private Event eventField;

        public EventDisplayViewModel()
        { }

        public Event Event
        {
            get { return eventField; }
            // The getter reads without the lock; only writes and their change notification are
            // serialized.
            set
            {
                lock (eventLock)
                {
                    eventField = value;
                    OnPropertyChanged("Event");
                }
            }
        }

        /// <summary>
        /// Sends only when the requested state differs from the current one, so re-applying the
        /// value already held sends no message; name, type, trigger type and tally source below
        /// follow the same rule.
        /// </summary>
        public void SetEventEnabled(bool enabled)
        {
            if (EventAssignerControl != null && Event != null && enabled != Event.IsEnabled)
            {
                EventAssignerControl.Send(new SetEventEnabledValueEventArgs(Event.UniqueId, enabled));
            }
        }

        public void SetEventName(string name)
        {
            // The comparison is ordinal, so names that differ only by case count as a change and
            // are sent; a null name against a non-null one is also a change.
            if (EventAssignerControl != null && Event != null && String.CompareOrdinal(name, Event.Name) != 0)
            {
                EventAssignerControl.Send(new SetEventNameValueEventArgs(Event.UniqueId, name));
            }
        }

        public void SetEventType(EventType type)
        {
            if (EventAssignerControl != null && Event != null && type != Event.Type)
            {
                EventAssignerControl.Send(new SetEventTypeValueEventArgs(Event.UniqueId, type));
            }
        }

        public void SetEventTriggerType(EventTriggerType triggerType)
        {
            if (EventAssignerControl != null && Event != null && triggerType != Event.TriggerType)
            {
                EventAssignerControl.Send(new SetEventTriggerTypeValueEventArgs(Event.UniqueId, triggerType));
            }
        }

        /// <summary>
        /// Unlike the setters above, the add, delete, source-type, destination-type and select
        /// requests are sent without comparing against current state, so repeated calls send
        /// repeated requests.
        /// </summary>
        public void AddEventSource()
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new AddEventSourceValueEventArgs(Event.UniqueId));
            }
        }

        public void SetEventSourceType(int destinationUid, EventSourceType newType)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new SetEventSourceTypeValueEventArgs(Event.UniqueId, destinationUid, newType));
            }
        }

        public void DeleteEventSource(int sourceUid)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new DeleteEventSourceValueEventArgs(Event.UniqueId, sourceUid));
            }
        }

        public void AddEventDestination()
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new AddEventDestinationValueEventArgs(Event.UniqueId));
            }
        }

        public void SetEventDestinationType(int destinationUid, EventDestinationType newType)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new SetEventDestinationTypeValueEventArgs(Event.UniqueId, destinationUid, newType));
            }
        }

        public void DeleteEventDestination(int destinationUid)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new DeleteEventDestinationValueEventArgs(Event.UniqueId, destinationUid));
            }
        }

        public void SetSelectedEventSource(int sourceUid)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new SelectEventSourceValueEventArgs(Event.UniqueId, sourceUid));
            }
        }

        public void SetSelectedEventDestination(int destinationUid)
        {
            if (EventAssignerControl != null && Event != null)
            {
                EventAssignerControl.Send(new SelectEventDestinationValueEventArgs(Event.UniqueId, destinationUid));
            }
        }

        public void SetEventTallySourceId(int eventTallySourceId)
        {
            if (EventAssignerControl != null && Event != null && Event.EventTallySourceId != eventTallySourceId)
            {
                EventAssignerControl.Send(new SetEventTallySourceIdValueEventArgs(Event.UniqueId, eventTallySourceId));
            }
        }

        public event EventHandler EventUpdated;

        /// <summary>
        /// Raises EventUpdated; HandleDisplay calls it after the current event was refreshed in
        /// place with the same UniqueId.
        /// </summary>
        private void DisposeViewAndDeleteImage()
        {
            EventUpdated?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler EventChanged;

        /// <summary>
        /// Raises EventChanged; HandleDisplay calls it whenever Event has been replaced by a new
        /// instance or cleared to null.
        /// </summary>
        private void SplitToolbarAndDeleteImage()
        {
            EventChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Anything other than an EventValueEventArgs, including null, clears the current event.
        /// </summary>
        protected override void HandleDisplay(ValueEventArgs e)
        {
            lock (eventLock)
            {
                var eventManagerArgs = e as EventValueEventArgs;
                if (eventManagerArgs != null)
                {
                    // Checking the switch first avoids walking the source and destination lists
                    // when Verbose is off; null entries and entries without settings are skipped.
                    if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                    {
						TraceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager received event:");
						TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0}: {1}", eventManagerArgs.RoutingId, eventManagerArgs.Name);
						foreach (var sourceArgs in eventManagerArgs.Sources)
						{
							var sourceSettingsArgs = sourceArgs?.Settings;
							if (sourceSettingsArgs != null)
							{
								TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Source {1}: {2}", sourceSettingsArgs.EventRoutingId, sourceSettingsArgs.ModuleRoutingId, nameof(sourceArgs));
							}
						}
						foreach (var destinationArgs in eventManagerArgs.Destinations)
						{
							var destinationSettingsArgs = destinationArgs?.Settings;
							if (destinationSettingsArgs != null)
							{
								TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Destination {1}: {2}", destinationSettingsArgs.EventRoutingId, destinationSettingsArgs.ModuleRoutingId, nameof(destinationArgs));
							}
						}
                    }

					// A different UniqueId means a different event is now shown. With current 5
					// and incoming 8, event 5 is disposed and event 8 is built with suffix
					// "_EDVM", filled from the args and loaded. Only then is it assigned, so the
					// property is set to an already filled object.
					if (Event == null || Event.UniqueId != eventManagerArgs.UniqueId)
					{
						// If event does not exist, then create a new event
						// If it does exist then it is about to be deleted
						Event?.Dispose();

						var eventField = new Event(eventManagerArgs.UniqueId, eventManagerArgs.RoutingId, "_EDVM");
						eventField.UpdateFromEventArgs(eventManagerArgs);
						eventField.Load();

						Event = eventField;
						SplitToolbarAndDeleteImage();
					}
					else
					{
						// Update the current Event
						Event.UpdateFromEventArgs(eventManagerArgs);
						// The same Event instance is kept, so anything holding a reference to it
						// sees the new values.
						DisposeViewAndDeleteImage();
					}
                }
                else
                {
                    // The old event is disposed before the property is cleared; the
                    // null-conditional call makes clearing twice harmless.
                    Event?.Dispose();
                    Event = null;
                    SplitToolbarAndDeleteImage();
                }
            }
        }
    }
}
