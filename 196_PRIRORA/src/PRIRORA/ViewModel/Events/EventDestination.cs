/*
 * Mirrors one destination module of an event. UpdateFromEventArgs copies the module type, then
 * either updates its settings object in place or replaces it with one built from the incoming
 * settings. Tracing goes to a source of its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace PRIRORA.ViewModel.Events
{
    public class EventDestination : EventModule<EventDestinationType>
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("EventManagerVM.EventDestination", SourceLevels.Warning);

        public static readonly IEnumerable<EventDestinationType> EventDestinationTypeValues = 
            Enum.GetValues(typeof(EventDestinationType)).Cast<EventDestinationType>();

        public EventDestination(int uniqueId)
            : base(uniqueId)
        {
        }

        public void UpdateFromEventArgs(EventDestinationValueEventArgs eventArgs)
        {
            // The trace is written before the null and id check, so ignored args are still logged.
            TraceEvent(TraceEventType.Information, 0, "Updating from EventArgs");

            if ((eventArgs == null) || (eventArgs.UniqueId != UniqueId))
            {
                return;
            }

            Type = eventArgs.Type;

            // A missing or incompatible settings object is disposed and replaced.
            // BuildFromEventArgs already applies the args, so the method returns early. If no
            // settings object can be built, Settings becomes null.
            if (Settings == null || !Settings.IsCompatibleWithEventArgs(eventArgs.Settings))
            {
                Settings?.Dispose();
                Settings = EventDestinationSettings.BuildFromEventArgs(eventArgs.Settings);
                return;
            }

            Settings.UpdateFromEventArgs(eventArgs.Settings);
        }

        #region TenetUtils-compliant Tracing

        protected override void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            if (s_trace.Switch.ShouldTrace(eventType))
            {
                s_trace.TraceEvent(eventType, id, BuildTraceString(format), args);
            }
        }
        #endregion
    }
}
