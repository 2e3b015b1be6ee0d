/*
 * Abstract base for the view-model settings of an event source. A static factory turns incoming
 * settings event args into the matching concrete subclass, and UpdateFromEventArgs copies the
 * source-level flags onto change-notifying properties. Subclasses apply their own fields after
 * calling the base update. They override the SendNewSettings hooks to push a changed value out as
 * new event args. Tracing goes through one static trace source shared by every instance.
 */
using System;
using System.Linq;
using System.Reflection;

// Common types on this project
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;

namespace PRIRORA.ViewModel.Events
{
    public abstract class EventSourceSettings : EventModuleSettings
    {
        /// <summary>
        /// Shared by all instances and filtered at Warning, so Information and Verbose messages are
        /// dropped unless the switch level is changed.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            "EventManagerVM.EventSourceSettings",
            System.Diagnostics.SourceLevels.Warning);

        #region Static factory method
        public static EventSourceSettings BuildFromEventArgs(EventSourceSettingsValueEventArgs eventArgs)
        {
            Assembly thisAssembly = typeof(EventSourceSettings).Assembly;
            string thisNamespace = typeof(EventSourceSettings).Namespace;

            EventSourceSettings settings = null;
            if (eventArgs != null)
            {
                try
                {
                    // The class name from the args is resolved within this assembly and namespace.
                    // For example, SettingsClassName "FaderStartEventSourceSettings" becomes
                    // PRIRORA.ViewModel.Events.FaderStartEventSourceSettings. CreateInstance
                    // returns null for an unknown name, and the as cast gives null for a type that
                    // is not an EventSourceSettings.
                    settings =
                        thisAssembly.CreateInstance(
                            thisNamespace + "." + eventArgs.SettingsClassName)
                        as EventSourceSettings;
                }
                catch (Exception)
                {
                    // Construction failures, such as a type with no public parameterless
                    // constructor, also end as null. The factory therefore returns either null or
                    // an instance already filled from the args.
                    settings = null;
                }
            }

            if (settings != null)
            {
                // The new instance starts with default values; this fills it from the same args
                // that chose its type.
                settings.UpdateFromEventArgs(eventArgs);
            }

            return settings;
        }
        #endregion // Static factory method

        protected EventSourceSettings()
            : base()
        {
        }

        #region SourceStatusIsIgnored
        private bool m_sourceStatusIsIgnored = false;
        public bool SourceStatusIsIgnored
        {
            get { return m_sourceStatusIsIgnored; }
            set
            {
                // Assigning an equal value raises nothing. A real change fires the dedicated event
                // first, then PropertyChanged.
                if (m_sourceStatusIsIgnored != value)
                {
                    m_sourceStatusIsIgnored = value;
                    OnSourceStatusIsIgnoredChanged();
                    OnPropertyChanged("SourceStatusIsIgnored");
                }
            }
        }

        public event EventHandler SourceStatusIsIgnoredChanged;
        void OnSourceStatusIsIgnoredChanged()
        {
            if (SourceStatusIsIgnoredChanged != null)
            {
                SourceStatusIsIgnoredChanged(this, EventArgs.Empty);
            }
        }
        #endregion // SourceStatusIsIgnored

        #region SourceIsEventTally
        private bool m_sourceIsEventTally = false;
        public bool SourceIsEventTally
        {
            get { return m_sourceIsEventTally; }
            // Private setter, so within this hierarchy only UpdateFromEventArgs changes this flag.
            private set
            {
                if (m_sourceIsEventTally != value)
                {
                    m_sourceIsEventTally = value;
                    OnSourceIsEventTallyChanged();
                    OnPropertyChanged("SourceIsEventTally");
                }
            }
        }

        public event EventHandler SourceIsEventTallyChanged;
        void OnSourceIsEventTallyChanged()
        {
            if (SourceIsEventTallyChanged != null)
            {
                SourceIsEventTallyChanged(this, EventArgs.Empty);
            }
        }
        #endregion // SourceIsEventTally

        #region SwitchFollowsEventTally
        private bool m_switchFollowsEventTally = false;
        /// <summary>
        /// Raises only PropertyChanged; there is no dedicated changed event for this flag.
        /// </summary>
        public bool SwitchFollowsEventTally
        {
            get { return m_switchFollowsEventTally; }
            protected set
            {
                if (m_switchFollowsEventTally != value)
                {
                    m_switchFollowsEventTally = value;
                    OnPropertyChanged("SwitchFollowsEventTally");
                }
            }
        }
        #endregion // SwitchFollowsEventTally

        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

            EventSourceSettingsValueEventArgs eSourceSettingsArgs = eventArgs
                as EventSourceSettingsValueEventArgs;
            // The base settings have already been applied at this point. Args of the wrong type
            // still update the base state; only these three flags keep their current values.
            if (eSourceSettingsArgs != null)
            {
                SourceStatusIsIgnored = eSourceSettingsArgs.SourceStatusIsIgnored;
                SourceIsEventTally = eSourceSettingsArgs.SourceIsEventTally;
                SwitchFollowsEventTally = eSourceSettingsArgs.SwitchFollowsEventTally;
            }
            else
            {
                s_trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    "Invalid Event Module Settings received. Settings have not been changed from their current state.");
            }
        }

        /// <summary>
        /// The base hook does nothing; subclasses override it to commit settings with the new
        /// source-status flag.
        /// </summary>
        public virtual void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
        }

        /// <summary>
        /// Neither FaderStartEventSourceSettings nor FunctionEventSourceSettings overrides this
        /// hook, so for them it does nothing.
        /// </summary>
        public virtual void SendNewSettingsAfterSwitchFollowsEventTallyChanged(
            bool switchFollowsEventTally)
        {
        }

        protected override void TraceEvent(
            System.Diagnostics.TraceEventType eventType,
            int id,
            string format,
            params object[] args)
        {
            // Checking the switch first skips the BuildTraceString work for messages that the
            // level filter would drop anyway.
            if (s_trace.Switch.ShouldTrace(eventType))
            {
                s_trace.TraceEvent(eventType, id, BuildTraceString(format), args);
            }
        }
    }
}
