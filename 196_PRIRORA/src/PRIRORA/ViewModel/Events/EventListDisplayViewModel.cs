/*
 * Keeps an ordered, read-only collection of events in step with the event lists sent by the
 * assigner, and sends list-level requests such as select, delete, duplicate and enable.
 * HandleDisplay passes an EventListValueEventArgs to UpdateFromEventArgs. That method moves
 * existing Event objects into the incoming order by UniqueId, creates missing ones, removes and
 * disposes leftovers, then loads and refreshes each one. Existing instances are reused rather than
 * rebuilt. eventListLock serializes every change to eventCollection, and EventEnabledStateChanged
 * reports events whose enabled flag changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Events
{
	public class EventListDisplayViewModel : AssignerControlViewModel
	{
		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
			"EventManagerVM.EventListDisplayViewModel",SourceLevels.Warning);

        /// <summary>
        /// Passed to each new Event the list creates; it becomes "_ELVDM" when the constructor gets
        /// null.
        /// </summary>
        private readonly string suffix;
        private readonly object eventListLock = new object();
        /// <summary>
        /// Only this class changes this collection; outside code sees it through the read-only
        /// EventList wrapper, which reflects every change.
        /// </summary>
        private readonly ObservableCollection<Event> eventCollection = new ObservableCollection<Event>();

		public EventListDisplayViewModel(string assignerControlSuffix = null)
		{
			suffix = assignerControlSuffix ?? "_ELVDM";
			EventList = new ReadOnlyObservableCollection<Event>(eventCollection);
		}

		public ReadOnlyObservableCollection<Event> EventList { get; }

        /// <summary>
        /// Linear search for the first event with the given UniqueId; null means none matched,
        /// which the next step treats as a new event.
        /// </summary>
        private int? FindItemAndDeleteImage(int uid)
        {
            int? result = null;
            lock (eventListLock)
            {
                for (int i = 0; i < EventList.Count; i++)
                {
                    if (EventList[i].UniqueId == uid)
                    {
                        result = i;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Makes position newIndex hold the event for uniqueId. UpdateFromEventArgs walks newIndex
        /// upward, so with unique incoming ids every slot below newIndex already holds its final
        /// event. A found oldIndex is therefore never below newIndex, and the move only pulls an
        /// event forward.
        /// </summary>
        private Event ResolveToolboxAndDeleteImage(int? oldIndex, int newIndex, int uniqueId, int routingId)
        {
            Event updatedEvent;
            lock (eventListLock)
            {
                if (!oldIndex.HasValue)
                {
                    // Event is new
                    updatedEvent = new Event(uniqueId, routingId, suffix);
                    eventCollection.Insert(newIndex, updatedEvent);
                }
                else if (oldIndex.Value == newIndex)
                {
                    // Event exists in the updated list and is in the right place
                    updatedEvent = EventList[oldIndex.Value];
                }
                else
                {
                    // Event exists in the updated list but wrong position - reposition
                    updatedEvent = EventList[oldIndex.Value];
                    // Remove first, then insert: because oldIndex is above newIndex, the removal
                    // does not shift the target slot.
                    eventCollection.RemoveAt(oldIndex.Value);
                    eventCollection.Insert(newIndex, updatedEvent);
                }
            }
            return updatedEvent;
        }

        public void UpdateFromEventArgs(EventListValueEventArgs mngArgs)
		{
			if (mngArgs == null)
			{
				return;
			}
            
			// Worked example: current [A, B, C], incoming [C, A]. Step 0 finds C at 2 and moves it
			// to 0, giving [C, A, B]. Step 1 finds A at 1, already in place. The trim loop then
			// removes B and disposes it, leaving [C, A].
			var newEvents = mngArgs.EventList;
			var updatedEvents = new List<Tuple<Event, EventValueEventArgs>>();

            for (var newIndex = 0; newIndex < newEvents.Count; newIndex++)
            {
                var newEvent = newEvents[newIndex];

                // Search for Event index in current list
                var oldIndex = FindItemAndDeleteImage(newEvent.UniqueId);

                var updatedEvent = ResolveToolboxAndDeleteImage(oldIndex, newIndex, newEvent.UniqueId, newEvent.RoutingId);

                updatedEvents.Add(new Tuple<Event, EventValueEventArgs>(updatedEvent, newEvent));
            }

			// After the loop the first newEvents.Count slots match the incoming order, so anything
			// beyond them is stale.
			lock (eventListLock)
			{
				// Remove old events from list
				while (EventList.Count > newEvents.Count)
				{
					// Always removes at index newEvents.Count, the first stale slot, until the
					// counts match.
					var deadEvent = eventCollection[newEvents.Count];
					eventCollection.RemoveAt(newEvents.Count);
					deadEvent?.Dispose();
				}
                
                // Update events with new data
				foreach (var updatedEvent in updatedEvents)
				{
                    var eventVM = updatedEvent.Item1;
                    var eventArgs = updatedEvent.Item2;
					if (eventVM != null)
					{
						// Load runs before the data copy, and the enabled flag is read before
						// UpdateFromEventArgs, so enabledChanged compares the previous value with
						// the incoming one.
						eventVM.Load();

						var enabledChanged = eventVM.IsEnabled != eventArgs.IsEnabled;

						eventVM.UpdateFromEventArgs(eventArgs);

						if (enabledChanged)
						{
							// Raised for each event after its update while eventListLock is still
							// held, so handlers run inside the lock.
							ResolveViewAndDeleteImage(eventArgs.UniqueId);
						}
					}
				}
			}
		}

		public Event EventWithUniqueId(int uniqueId) => EventList?.FirstOrDefault(item => item.UniqueId == uniqueId);

        /// <summary>
        /// Null when the event or the source is missing, or when the event has no source
        /// collection.
        /// </summary>
        public EventSource EventSourceWithUniqueIds(int eventUniqueId, int sourceUniqueId)
			=> EventWithUniqueId(eventUniqueId)?.Sources?.FirstOrDefault(item => item.UniqueId == sourceUniqueId);

		public EventDestination EventDestinationWithUniqueIds(int eventUniqueId, int destinationUniqueId)
			=> EventWithUniqueId(eventUniqueId)?.Destinations?.FirstOrDefault(item => item.UniqueId == destinationUniqueId);

		/// <summary>
		/// These requests are sent as given, with no check that the id is in EventList; nothing is
		/// sent when EventAssignerControl is null.
		/// </summary>
		public void SetSelectedEvent(int eventId)
		{
            EventAssignerControl?.Send(new SelectEventValueEventArgs(eventId));
		}

		public void DeleteEvent(int eventId)
		{
            EventAssignerControl?.Send(new DeleteEventValueEventArgs(eventId));
        }

		public void DuplicateEvent(int eventId)
		{
            EventAssignerControl?.Send(new DuplicateEventValueEventArgs(eventId));
        }

		public void SetEventEnabled(int eventId, bool enabled)
		{
            EventAssignerControl?.Send(new SetEventEnabledValueEventArgs(eventId, enabled));
        }

		public void SetSelectedEventSource(int eventUid, int sourceUid)
		{
            EventAssignerControl?.Send(new SelectEventSourceValueEventArgs(eventUid, sourceUid));
        }

		public void SetSelectedEventDestination(int eventUid, int destinationUid)
		{
            EventAssignerControl?.Send(new SelectEventDestinationValueEventArgs(eventUid, destinationUid));
        }
        public event EventHandler<IntValueEventArgs> EventEnabledStateChanged;

        private void ResolveViewAndDeleteImage(int uniqueId)
        {
            EventEnabledStateChanged?.Invoke(this, new IntValueEventArgs(uniqueId));
        }

		/// <summary>
		/// Other argument types, including null, are ignored and the list is left unchanged.
		/// </summary>
		protected override void HandleDisplay(ValueEventArgs e)
		{
		    lock (eventListLock)
		    {
		        var eventManagerArgs = e as EventListValueEventArgs;
		        if (eventManagerArgs != null)
		        {
		            if (TraceSource.Switch.ShouldTrace(TraceEventType.Verbose))
		            {
		                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "EventManager received event list:");
		                foreach (var eventArgs in eventManagerArgs.EventList)
		                {
		                    if (eventArgs != null)
		                    {
		                        var eventHeader = eventArgs;
		                        TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0}: {1}", eventHeader.RoutingId, eventHeader.Name);
		                        foreach (var sourceArgs in eventHeader.Sources)
		                        {
		                            var sourceSettingsArgs = sourceArgs?.Settings;
		                            if (sourceSettingsArgs != null)
		                            {
		                                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Source {1}: {2}",
		                                    sourceSettingsArgs.EventRoutingId, sourceSettingsArgs.ModuleRoutingId, nameof(sourceArgs));
		                            }
		                        }
		                        foreach (var destinationArgs in eventHeader.Destinations)
		                        {
		                            var destinationSettingsArgs = destinationArgs?.Settings;
		                            if (destinationSettingsArgs != null)
		                            {
		                                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "Event {0} Destination {1}: {2}",
		                                    destinationSettingsArgs.EventRoutingId, destinationSettingsArgs.ModuleRoutingId, nameof(destinationArgs));
		                            }
		                        }
		                    }
		                }
		            }

		            // Called while eventListLock is held; the locks taken inside the helpers
		            // re-enter on the same thread.
		            UpdateFromEventArgs(eventManagerArgs);
		        }
            }
		}
    }
}
