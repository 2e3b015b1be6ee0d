/*
 * Drives the display of one event source for an assigner control. HandleDisplay takes incoming
 * source args and either updates the shown source or swaps in another. The EventSource setter
 * moves event subscriptions and child registration from the old source to the new one, re-derives
 * the tally and ignore flags, and raises both change events. User actions go the other way: ignore
 * and disable changes are passed to the source's settings object to commit, while configure and
 * test args go straight to the assigner control.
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
    /// Shows the event source named by the last received args. Sources are added to, and removed
    /// from, a dictionary shared with the caller by unique id, and the view keeps tally and
    /// ignore-state flags in step with the source's settings.
    /// </summary>
    public class EventSourceDisplayViewModel : AssignerControlViewModel
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerVM.EventSourceDisplayViewModel", SourceLevels.Warning);

        private EventSource m_eventSource;

        private readonly Dictionary<int, EventSource> m_eventSourcesByUniqueId;

        private bool m_isEventTallyAvailable;
        private bool m_sourceIsEventTally;
        private bool m_eventIgnoresSourceStatus;
        private bool m_eventHasTallySource;


        /// <summary>
        /// The dictionary is stored by reference, so the removals and additions made in
        /// HandleDisplay are visible to the caller that owns it.
        /// </summary>
        public EventSourceDisplayViewModel(Dictionary<int, EventSource> sourcesByUniqueId)
        {
            m_eventSourcesByUniqueId = sourcesByUniqueId;
        }


        /// <summary>
        /// Raised after each source swap, including a swap to null.
        /// </summary>
        public event EventHandler EventSourceChanged;

        private void OnEventSourceChanged()
        {
            EventSourceChanged?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Raised on each source swap and whenever the shown source reports a new settings object.
        /// </summary>
        public event EventHandler EventSourceSettingsChanged;

        private void OnEventSourceSettingsChanged()
        {
            EventSourceSettingsChanged?.Invoke(this, EventArgs.Empty);
        }


        public EventSource EventSource
        {
            get
            {
                return m_eventSource;
            }
            private set
            {
                // Setting the same instance again does nothing and raises no events.
                if (!ReferenceEquals(value, m_eventSource))
                {
                    if (m_eventSource != null)
                    {
                        m_eventSource.SettingsChanged -= OnEventSourceSettingsObjectChanged;

                        var settings = m_eventSource.Settings as EventSourceSettings;

                        if (settings != null)
                        {
                            settings.SourceStatusIsIgnoredChanged -= OnEventSourceSettingsIgnoresSourceState;
                            settings.SourceIsEventTallyChanged -= OnEventSourceSettingsIsEventTallyChanged;
                        }
                        
                        // Handlers are removed before the old source is released, so it can no
                        // longer update this view.
                        RemoveChild(m_eventSource);
                    }

                    m_eventSource = value;

                    if (m_eventSource != null)
                    {
                        AddChildren(m_eventSource);

                        m_eventSource.SettingsChanged += OnEventSourceSettingsObjectChanged;

                        var settings = m_eventSource.Settings as EventSourceSettings;

                        if (settings != null)
                        {
                            settings.SourceStatusIsIgnoredChanged += OnEventSourceSettingsIgnoresSourceState;
                            settings.SourceIsEventTallyChanged += OnEventSourceSettingsIsEventTallyChanged;
                        }
                    }

                    // Recomputed after the swap, so a null source sets both flags to false.
                    UpdateEventSourceIgnoresState();
                    UpdateSourceIsEventTally();

                    OnEventSourceChanged();
                    OnEventSourceSettingsChanged();

                    OnPropertyChanged();
                }
            }
        }


        private void OnEventSourceSettingsIsEventTallyChanged(object sender, EventArgs e)
        {
            UpdateSourceIsEventTally();
        }


        /// <summary>
        /// False when there is no source or its settings are not EventSourceSettings.
        /// </summary>
        private void UpdateSourceIsEventTally()
        {
            var settings = EventSource?.Settings as EventSourceSettings;
            SourceIsEventTally = settings != null && settings.SourceIsEventTally;
        }


        private void OnEventSourceSettingsIgnoresSourceState(object sender, EventArgs e)
        {
            UpdateEventSourceIgnoresState();
        }


        private void UpdateEventSourceIgnoresState()
        {
            var settings = EventSource?.Settings as EventSourceSettings;
            EventIgnoresSourceStatus = settings != null && settings.SourceStatusIsIgnored;
        }


        /// <summary>
        /// This setter and the three below raise a change notice on every set, even when the value
        /// is unchanged.
        /// </summary>
        public bool IsEventTallyAvailable
        {
            get
            {
                return m_isEventTallyAvailable;
            }
            set
            {
                m_isEventTallyAvailable = value;
                OnPropertyChanged();
            }
        }


        public bool SourceIsEventTally
        {
            get
            {
                return m_sourceIsEventTally;
            }
            set
            {
                m_sourceIsEventTally = value;
                OnPropertyChanged();
            }
        }


        public bool EventIgnoresSourceStatus
        {
            get
            {
                return m_eventIgnoresSourceStatus;
            }
            set
            {
                m_eventIgnoresSourceStatus = value;
                OnPropertyChanged();
            }
        }


        public bool EventHasTallySource
        {
            get
            {
                return m_eventHasTallySource;
            }
            set
            {
                m_eventHasTallySource = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// int.MinValue stands for no tally source chosen for the event. Example with a source that
        /// can be tally and has id 12: MinValue gives available true and has-source false; 12 gives
        /// true and true; 9 gives false and true.
        /// </summary>
        public void SetIsEventTallyAvailable(int eventTallySourceId)
        {
            IsEventTallyAvailable = EventSource != null && EventSource.EventSourceCanBeTally && (eventTallySourceId == int.MinValue || EventSource.UniqueId == eventTallySourceId);
            EventHasTallySource = eventTallySourceId != int.MinValue;
        }



        /// <summary>
        /// Runs when the shown source's settings object changes. The handlers are attached to the
        /// new settings so its tally and ignore events reach this view.
        /// </summary>
        private void OnEventSourceSettingsObjectChanged(object sender, EventArgs e)
        {
            var settings = m_eventSource.Settings as EventSourceSettings;

            if (settings != null)
            {
                settings.SourceStatusIsIgnoredChanged += OnEventSourceSettingsIgnoresSourceState;
                settings.SourceIsEventTallyChanged += OnEventSourceSettingsIsEventTallyChanged;
            }

            UpdateEventSourceIgnoresState();
            UpdateSourceIsEventTally();
            OnEventSourceSettingsChanged();
        }



        /// <summary>
        /// Both actions are sent as given through the assigner control, and are dropped when none
        /// is attached.
        /// </summary>
        public void Configure(ConfigureEventSourceValueEventArgs e)
        {
            EventAssignerControl?.Send(e);
        }


        public void Test(TestEventSourceValueEventArgs e)
        {
            EventAssignerControl?.Send(e);
        }


        /// <summary>
        /// Does nothing without a source or with settings of another kind. This method does not set
        /// EventIgnoresSourceStatus; that flag follows the settings' change event.
        /// </summary>
        public void SetEventIgnoresSourceState(bool eventIgnoresSourceState)
        {
            if (EventSource == null) return;

            var settings = EventSource.Settings as EventSourceSettings;
            settings?.SendNewSettingsAfterSourceStatusIsIgnoredChanged(eventIgnoresSourceState);
        }


        /// <summary>
        /// The settings object turns the disabled flag into its enabled value before committing.
        /// </summary>
        public void SetEventSourceDisabled(bool eventSourceDisabled)
        {
            if (EventSource == null) return;

            var settings = EventSource.Settings as EventSourceSettings;
            settings?.SendNewSettingsAfterDisabledChanged(eventSourceDisabled);
        }




        protected override void HandleDisplay(ValueEventArgs e)
        {
            var eventSourceArgs = e as EventSourceValueEventArgs;

            if (eventSourceArgs != null)
            {
                // The detail is built only when verbose tracing is on.
                if (s_trace.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "EventManager received event source:");

                    var sourceSettingsArgs = eventSourceArgs.Settings;
                    if (sourceSettingsArgs != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0,
                            "Event {0} Source {1}: {2}",
                            sourceSettingsArgs.EventRoutingId,
                            sourceSettingsArgs.ModuleRoutingId,
                            "sourceSettingsArgs");
                    }
                }


                var uniqueId = eventSourceArgs.UniqueId;

                // A different unique id switches sources: the current one is removed from the
                // dictionary and disposed, then the next is created and stored there.
                if (EventSource == null || EventSource.UniqueId != uniqueId)
                {
                    if (EventSource != null) m_eventSourcesByUniqueId.Remove(EventSource.UniqueId);
                    EventSource?.Dispose();

                    // After the old entry is removed, an entry already stored for the new id is
                    // reused; otherwise a new source with the _ESDVM suffix is created and stored.
                    if (!m_eventSourcesByUniqueId.TryGetValue(uniqueId, out var eventSource))
                    {
                        eventSource = new EventSource(uniqueId, eventSourceArgs.EventSourceCanBeTally, "_ESDVM");
                        m_eventSourcesByUniqueId[uniqueId] = eventSource;
                    }

                    // The args are applied before the source is assigned, so the setter hooks the
                    // settings object built from them and derives the flags from it.
                    eventSource.UpdateFromEventArgs(eventSourceArgs);

                    EventSource = eventSource;
                }
                else
                {
                    // Same source: it is updated in place without a swap, so EventSourceChanged is
                    // not raised.
                    EventSource.UpdateFromEventArgs(eventSourceArgs);
                }
            }
            else
            {
                // Args of another type clear the view and dispose the shown source, which is
                // removed from the dictionary.
                if (EventSource != null) m_eventSourcesByUniqueId.Remove(EventSource.UniqueId);
                EventSource?.Dispose();
                EventSource = null;
            }
        }
    }
}
