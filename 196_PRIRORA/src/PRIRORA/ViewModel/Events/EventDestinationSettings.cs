/*
 * Base class for destination settings view models, with a factory that picks the concrete class at
 * run time from the class name carried by the incoming args.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace PRIRORA.ViewModel.Events
{
    public abstract class EventDestinationSettings : EventModuleSettings
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("EventManagerVM.EventDestinationSettings", SourceLevels.Warning);

        // Must be derived type
        protected EventDestinationSettings()
        {}

        /// <summary>
        /// The class is looked up by name in this assembly and namespace, so SettingsClassName "X"
        /// resolves to PRIRORA.ViewModel.Events.X. Null args, an unknown name, a class that cannot
        /// be created or one that is not an EventDestinationSettings all yield null. Only a built
        /// instance gets UpdateFromEventArgs.
        /// </summary>
        public static EventDestinationSettings BuildFromEventArgs(EventDestinationSettingsValueEventArgs eventArgs)
        {
            Assembly thisAssembly = typeof(EventDestinationSettings).Assembly;
            string typeNamespace = typeof(EventDestinationSettings).Namespace;

            EventDestinationSettings result = null;
            if (eventArgs != null)
            {
                try
                {
                    result = Activator.CreateInstance(thisAssembly.GetType($"{typeNamespace}.{eventArgs.SettingsClassName}")) as EventDestinationSettings;
                }
                catch (Exception)
                {
                    result = null;
                }
            }
            result?.UpdateFromEventArgs(eventArgs);
            return result;
        }

        #region TenetUtils-compliant Tracing

        /// <summary>
        /// Uses this class's own trace source and checks its switch before building the prefixed
        /// string.
        /// </summary>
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
