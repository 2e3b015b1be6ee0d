/*
 * Keeps each registered Slot's name in step with its Event's name. ConnectDevice records the pair
 * in a shared static map and subscribes to the event's NameChanged. On a rename, the handler looks
 * the slot up and copies the new name onto it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.IONet.Domains;
using PRIRORA.EventManagement;
using PRIRORA.Severity;

namespace EventManagement
{
    internal static class TextFileFactoryPaneEditor
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("EventDomainNameUpdater");
        private static readonly Dictionary<Event, Slot> slotsByEvent = new Dictionary<Event, Slot>();
        public static void ConnectDevice(Event evt, Slot slot)
        {
            // A second connect for an event already in the map is ignored, so the first slot stays
            // and the handler is not subscribed twice.
            if (TextFileFactoryPaneEditor.slotsByEvent.ContainsKey(evt)) return;
            TextFileFactoryPaneEditor.slotsByEvent[evt] = slot;
            evt.NameChanged += new System.EventHandler(OnEventNameChanged);
        }
        public static void ExtractDrive(Event evt)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(evt != null);
            // Only the map entry goes away; the NameChanged handler stays attached, so a later
            // rename of this event takes the not-found path in UpdateSlotName.
            slotsByEvent.Remove(evt);
        }
        private static void OnEventNameChanged(object sender, EventArgs args)
        {
            Event e = sender as Event;
            if (e != null) UpdateSlotName(e);
            else PRIRORA.UtilsLib.PriroraAssert.Assert(false, "sender is Event");
        }
        private static void UpdateSlotName(Event evt)
        {
            Slot slot;
            // An event with no map entry is logged as an error, and its new name is not applied to
            // any slot.
            if (!slotsByEvent.TryGetValue(evt, out slot))
            {
                trace.TraceEvent(TraceEventType.Error, 0, String.Format("Could not find a Slot associated with Event {0}", evt));
                return;
            }
            slot.Name = evt.Name;
        }
    }
}
