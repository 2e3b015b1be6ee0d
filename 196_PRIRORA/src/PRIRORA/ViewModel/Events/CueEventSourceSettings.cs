/*
 * Exposes a cue-based event source's settings. It stores only a cue unique id and an output action
 * index, and each time Cue or OutputAction is read it resolves them to live objects through a
 * shared static cue list reporter. Incoming settings args update the two ids and raise change
 * notices only for what changed. The reporter's list-change event re-raises both notices so
 * bindings resolve again. The two Send methods build a fresh args object from the current ids and
 * pass it to the settings committer.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.ViewModel.CueAutomation;


namespace PRIRORA.ViewModel.Events
{
    public class CueEventSourceSettings : EventSourceSettings
    {
        private int m_cueUniqueId;
        private int m_outputActionIndex;


        /// <summary>
        /// Subscribes only if a reporter is set when the instance is built; a reporter assigned
        /// later is not hooked to this instance.
        /// </summary>
        public CueEventSourceSettings()
        {
            if (CueListReporter != null)
            {
                CueListReporter.CueListChanged += OnCueListChanged;
            }
        }


        /// <summary>
        /// Static, so one reporter serves every instance of this class.
        /// </summary>
        private static IReportsCueList s_cueListReporter;
        public static IReportsCueList CueListReporter
        {
            get
            {
                return s_cueListReporter;
            }
            set
            {
                s_cueListReporter = value;
            }
        }


        protected override void Dispose(bool disposing)
        {
            try
            {
                // Unsubscribes from whatever reporter is set at dispose time; base disposal still
                // runs in the finally block if this throws.
                if (disposing && CueListReporter != null)
                {
                    CueListReporter.CueListChanged -= OnCueListChanged;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        private void OnCueListChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("Cue");
            OnPropertyChanged("OutputAction");
        }


        /// <summary>
        /// Finds the first cue in the reporter's list whose UniqueId equals the stored id. It gives
        /// null when no reporter is set or no cue matches, for example before any args arrive and
        /// the id is still 0.
        /// </summary>
        public CueValueEventArgs Cue
        {
            get
            {
                if (CueListReporter != null)
                {
                    var cue = CueListReporter.CueList.Find(p => p.UniqueId == m_cueUniqueId);

                    if (cue != null)
                    {
                        return cue;
                    }
                }

                return null;
            }
        }


        /// <summary>
        /// Resolves through Cue, so a missing cue gives null. Otherwise the stored index is looked
        /// up in that cue's OutputActions, and a missing key also gives null.
        /// </summary>
        public OutputActionEventArgs OutputAction
        {
            get
            {
                var cue = Cue;

                if (cue != null)
                {
                    OutputActionEventArgs outputAction;
                    if (cue.OutputActions.TryGetValue(m_outputActionIndex, out outputAction))
                    {
                        return outputAction;
                    }
                }

                return null;
            }
        }


        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            if (eventArgs is CueEventSourceSettingsValueEventArgs)
            {
                return true;
            }
            return false;
        }


        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

            var cueSettings = eventArgs as CueEventSourceSettingsValueEventArgs;
            if (cueSettings != null)
            {
                // A cue id change notifies both properties, since the output action is resolved
                // through the cue; an index change alone notifies only OutputAction. If both
                // change, OutputAction is notified twice.
                if (cueSettings.CueUniqueId != m_cueUniqueId)
                {
                    m_cueUniqueId = cueSettings.CueUniqueId;
                    OnPropertyChanged("Cue");
                    OnPropertyChanged("OutputAction");
                }


                if (cueSettings.OutputActionIndex != m_outputActionIndex)
                {
                    m_outputActionIndex = cueSettings.OutputActionIndex;
                    OnPropertyChanged("OutputAction");
                }
            }
        }


        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            // Copies the current routing ids, enabled flag, state and cue fields, replacing only
            // the ignore flag. Local fields are not changed here, and nothing is sent when no
            // committer is set.
            var settingsArgs = new CueEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId, IsEnabled, State, m_cueUniqueId, m_outputActionIndex, eventIgnoresSourceStatus);

            m_settingsCommitter?.CommitEventModuleSettings(settingsArgs);
        }


        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // The disabled flag is inverted into the enabled slot: passing true sends IsEnabled
            // false.
            var settingsArgs = new CueEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId, !eventModuleDisabled, State, m_cueUniqueId, m_outputActionIndex, SourceStatusIsIgnored);

            m_settingsCommitter?.CommitEventModuleSettings(settingsArgs);
        }
    }
}
