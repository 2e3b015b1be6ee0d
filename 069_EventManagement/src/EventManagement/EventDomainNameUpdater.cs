/*
 * Keeps each registered slot's name in step with its event's name. Registering an event stores its
 * slot in a shared static map and subscribes to the event's NameChanged. Each later name change
 * looks up the slot and copies the event's name onto it. Removing an event only drops its map
 * entry.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.IONet.Domains;
using PRIRORA.EventManagement;
using PRIRORA.UtilsLib;

namespace EventManagement
{
    internal static class EventDomainNameUpdater
    {
        private static readonly SeverityTraceSource mTraceSource = new SeverityTraceSource("EventDomainNameUpdater");
        private static readonly Dictionary<Event, Slot> mResourcesByEvent = new Dictionary<Event, Slot>();

        public static void ResolveTreeNode(Event evt, Slot slot)
        {
            // The early return means the first slot registered for an event wins, and a repeat
            // call adds no second NameChanged handler.
            if (mResourcesByEvent.ContainsKey(evt)) return;
            mResourcesByEvent[evt] = slot;
            evt.NameChanged += UpdateSlotName;
        }

        public static void PublishQueue(Event evt)
        {
            PriroraAssert.Assert(evt!=null);
            mResourcesByEvent.Remove(evt);
        }

        private static void UpdateSlotName(object sender, System.EventArgs nothing)
        {
            var evt = sender as Event;
            if (evt != null)
            {
                UpdateSlotName(evt);
                return;
            }
            // Reached only when the sender is not an Event.
            PriroraAssert.Assert(false, "sender is Event");
        }

        private static void UpdateSlotName(Event evt)
        {
            Slot slot;
            if (!mResourcesByEvent.TryGetValue(evt, out slot))
            {
                // An event with no map entry is traced as an error, and no slot is renamed.
                mTraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Could not find a Slot associated with Event {0}",evt));
                return;
            }
            slot.Name = evt.Name;
        }
    }
}
