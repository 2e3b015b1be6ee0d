/*
 * Adds a user-key action to the base event-source settings. Updates are accepted only from UserKey
 * settings args. Each Send method builds a full settings message in which only the changed field
 * takes the new value and every other field takes the current property value.
 */
using System;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// ViewModel for a UserKey EventSource's Modifier module
    /// </summary>
    public class UserKeyEventSourceSettings : EventSourceSettings
    {
        private UserKeyAction _action;

        /// <summary>
        /// Constructor
        /// </summary>
        public UserKeyEventSourceSettings()
            : base()
        {
        }

        /// <summary>
        /// The action of the modifier
        /// </summary>
        public UserKeyAction Action
        {
            get { return _action; }
            set
            {
                // PropertyChanged is raised only when the value actually differs.
                if (value != _action)
                {
                    _action = value;
                    OnPropertyChanged("Action");
                }
            }
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // Only the user-key args type is compatible; any other settings args are rejected.
            if (eventArgs is UserKeyEventSourceSettingsValueEventArgs)
            {
                return true;
            }
            return false;
        }

        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // The base fields are applied first, then Action is copied, but only when the args are
            // of the user-key type.
            base.UpdateFromEventArgs(eventArgs);

            UserKeyEventSourceSettingsValueEventArgs cspeArgs = eventArgs as UserKeyEventSourceSettingsValueEventArgs;
            if (cspeArgs != null)
            {
                Action = cspeArgs.Action;
            }
        }

        public void SendNewSettingsFromNewAction(UserKeyAction newAction)
        {
            // The new action is sent, but the local Action property is not changed here.
            SendSettings(newAction, IsEnabled, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            SendSettings(Action, IsEnabled, eventIgnoresSourceStatus, SwitchFollowsEventTally);
        }

        public override void SendNewSettingsAfterSwitchFollowsEventTallyChanged(bool switchFollowsEventTally)
        {
            SendSettings(Action, IsEnabled, SourceStatusIsIgnored, switchFollowsEventTally);
        }

        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // The parameter means disabled, so it is inverted to give the isEnabled value.
            SendSettings(Action, !eventModuleDisabled, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        /// <summary>
        /// The message carries the routing ids and the current State. If there is no committer,
        /// nothing is sent and no error occurs.
        /// </summary>
        private void SendSettings(UserKeyAction action, bool isEnabled, bool sourceStatusIsIgnored, bool switchFollowsEventTally)
        {
            // create the event args
            var eventArgs = new UserKeyEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId, isEnabled, State, action, sourceStatusIsIgnored, switchFollowsEventTally);

            // commit the setting change
            m_settingsCommitter?.CommitEventModuleSettings(eventArgs);
        }
    }
}
