/*
 * Holds the fader-specific settings of one event source: the fader path (Regularity, Regular,
 * FaderIndex), the IgnoreRegular and IgnoreMute flags, and the trigger gain with its
 * TriggerGainAbove direction. UpdateFromEventArgs copies incoming
 * FaderEventSourceSettingsValueEventArgs into change-notifying properties. A change of Regularity
 * or Regular rebinds a shared assigner control whose display callback fills PathName. The
 * SendNewSettings methods never change local state. Each sends a full args object built from the
 * current values with one field replaced, including the inherited SourceStatusIsIgnored, through
 * the inherited committer when one is set.
 */
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Events.CommonSettings;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    /// <summary>
    /// Code behind event ViewModel for the EventSource View in the Event Manager.
    /// </summary>
    public class FaderEventSourceSettings : EventSourceSettings, IFaderEventModuleSettings
    {
        #region Members
        private AssignerRegularity m_regularity;
        private int m_regular;
        private bool m_ignoreRegular;
        private int m_faderIndex;
        private bool m_ignoreMute;

        private double m_triggerGainValue;
        private bool m_triggerGainAbove;

        private string m_pathName;
        /// <summary>
        /// Static per class and keyed by routing ids, so it is shared by every source settings
        /// object and kept apart from the destination class's own dictionary; entries are never
        /// removed here.
        /// </summary>
        private static Dictionary<ControlId, EventAssignerControl> s_pathNameControls = new Dictionary<ControlId, EventAssignerControl>();
        #endregion

        #region Constructors

        public FaderEventSourceSettings()
        {
            
        }

        #endregion

        #region ViewModelAttributes

        /// <summary>
        /// Only UpdateFromEventArgs sets this within the class, and a real change rebinds the
        /// path-name control.
        /// </summary>
        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
            private set 
			{ 
				if (m_regularity != value)
				{
					m_regularity = value;
					OnPropertyChanged("Regularity");
					UpdatePathNameText();
				}
            }
        }
        /// <summary>
        /// Changing Regular also refreshes the path name, combined with whatever Regularity holds
        /// at that moment.
        /// </summary>
        public int Regular
        {
            get { return m_regular; }
            private set 
			{ 
				if (m_regular != value)
				{
					m_regular = value;
					OnPropertyChanged("Regular");
					UpdatePathNameText();
				}
            }
        }

        /// <summary>
        /// Unlike the fader path fields, IgnoreRegular has a public setter, and setting it raises a
        /// change without touching the path name.
        /// </summary>
        public bool IgnoreRegular
        {
            get { return m_ignoreRegular; }
            set 
			{ 
				if (value != m_ignoreRegular)
				{
					m_ignoreRegular = value;
					OnPropertyChanged("IgnoreRegular");
				}
            }
        }

        public int FaderIndex
        {
            get { return m_faderIndex; }
            private set 
			{ 
				if (m_faderIndex != value)
				{
					m_faderIndex = value;
					OnPropertyChanged("FaderIndex");
				}
            }
        }

        public bool IgnoreMute
        {
            get { return m_ignoreMute; }
            private set
            {
                if (m_ignoreMute != value)
                {
                    m_ignoreMute = value;
                    OnPropertyChanged("IgnoreMute");
                }
            }
        }

        /// <summary>
        /// The setter is private like the other trigger fields, so outside code changes this only
        /// by sending new settings; the value here changes only when UpdateFromEventArgs receives
        /// it.
        /// </summary>
        public double TriggerGainValue
        {
            get { return m_triggerGainValue; }
            private set 
			{
                if (m_triggerGainValue != value)
                {
					m_triggerGainValue = value;
					OnPropertyChanged("TriggerGainValue");
				}
            }
        }

        /// <summary>
        /// Uses nameof for the property name, so a rename keeps the change notification in step.
        /// </summary>
        public bool TriggerGainAbove
        {
            get => m_triggerGainAbove;
            private set
            {
                if (m_triggerGainAbove != value)
                {
                    m_triggerGainAbove = value;
                    OnPropertyChanged(nameof(TriggerGainAbove));
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only the fader source args type is accepted; the destination args type does not match.
        /// </summary>
        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            return eventArgs is FaderEventSourceSettingsValueEventArgs;
        }

        /// <summary>
        /// Implements <see cref="EventModuleSettings.UpdateFromEventArgs"/>
        /// </summary>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // Base fields are updated for any args; the fader fields are updated only when the
            // args are FaderEventSourceSettingsValueEventArgs.
            base.UpdateFromEventArgs(eventArgs);
            var typedEventArgs = eventArgs as FaderEventSourceSettingsValueEventArgs;
            if (typedEventArgs != null)
            {
                // Regularity is applied before Regular, and each real change calls
                // UpdatePathNameText, so a new pair can cause two refreshes. With old Regular 0
                // and new Regular 5, the first refresh assigns nothing and the second assigns
                // PathLabel for Regular 5.
                Regularity = typedEventArgs.Regularity;
                Regular = typedEventArgs.Regular;
                IgnoreRegular = typedEventArgs.IgnoreRegular;
                FaderIndex = typedEventArgs.FaderIndex;
                IgnoreMute = typedEventArgs.IgnoreMute;
                TriggerGainValue = typedEventArgs.TriggerGainValue;
                TriggerGainAbove = typedEventArgs.TriggerGainAbove;
            }
        }

        /// <summary>
        /// Same path fader menu as the destination settings; a picked FunctionMenuListNode can be
        /// passed to SendNewSettingsFromMenuNode.
        /// </summary>
        public IEnumerable<MenuListNode> AssembleFunctionsMenu()
        {
            return UtilsLib.Singleton<MenuLists.MenuListsManager>.Instance.AssemblePathFaderMenu();
        }

        public string PathName
        {
            get { return m_pathName; }
            set
            {
                // A null current name always counts as a change; after that, PropertyChanged is
                // raised only for a different value.
                if (m_pathName == null || !m_pathName.Equals(value))
                {
                    m_pathName = value;
                    OnPropertyChanged("PathName");
                }
            }
        }

        /// <summary>
        /// Guards against adding HandlePathNameDisplay to DisplayChanged more than once per
        /// instance.
        /// </summary>
        private bool m_pathNameSubscribed;
        /// <summary>
        /// Update the displayed text follows in current Regularity/Regular.
        /// </summary>
        private void UpdatePathNameText()
        {
            // Clearing first means no stale name is shown while the new function is assigned, or
            // when none can be assigned.
            PathName="";
            // The key's label differs from the destination's, and its Inactive regularity and
            // routing ids stay fixed, so one control per routing-id pair is reused across
            // Regularity/Regular changes.
            ControlId key = new ControlId("FaderSourcePathName", AssignerRegularity.Inactive, this.EventRoutingId, this.ModuleRoutingId);
            if(!s_pathNameControls.ContainsKey(key))
            {
                s_pathNameControls[key] = new EventAssignerControl(key);
            }
            if (!m_pathNameSubscribed)
            {
                s_pathNameControls[key].DisplayChanged += this.HandlePathNameDisplay;
                m_pathNameSubscribed = true;
            }

            // Only a regularity other than None with Regular above 0 is assigned; for example,
            // Regular 0 leaves PathName empty.
            if (m_regularity != AssignerRegularity.None && m_regular > 0)
            {
                Assigner.TheAssigner.AssignById(key, AssignerControlLocation.SimplSharpOrHost, new FunctionId("PathLabel", m_regularity, m_regular, 0), AssignerFunctionLocation.Basic);
                s_pathNameControls[key].RefreshDisplay();
            }
        }

        /// <summary>
        /// Takes the long name from a NameDisplayValueEventArgs; other display args leave PathName
        /// unchanged.
        /// </summary>
        void HandlePathNameDisplay(object sender, ValueEventArgs list)
        {
            NameDisplayValueEventArgs typedList = list as NameDisplayValueEventArgs;
            if (typedList != null)
            {
                PathName = typedList.LongName;                
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the provided new gain value.
        /// </summary>
        public void SendNewSettingsFromNewTriggerGain(double newGainValue)
        {
            // Every other value, including SourceStatusIsIgnored, is taken from the current
            // properties, so the message carries the full settings and not only the changed field.
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.IgnoreMute,
                newGainValue,
                this.TriggerGainAbove,
                this.SourceStatusIsIgnored);

            // Nothing is sent when no committer is set.
            if(m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the provided TriggerGainAbove.
        /// </summary>
        public void SendNewSettingsFromNewTriggerAbove(bool newValue)
        {
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.IgnoreMute,
                this.TriggerGainValue,
                newValue,
                this.SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the opposite IgnoreMute.
        /// </summary>
        public void SendNewSettingsFromTogglingIgnoreMute()
        {
            // Sends the inverse of the current IgnoreMute; the local flag is not changed here.
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                !this.IgnoreMute,
                this.TriggerGainValue,
                this.TriggerGainAbove,
                this.SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the opposite IgnoreRegular.
        /// </summary>
        public void SendNewSettingsFromTogglingIgnoreRegular()
        {
            // Inverts IgnoreRegular in the sent args only; the IgnoreRegular property itself is
            // left unchanged here.
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                !this.IgnoreRegular,
                this.FaderIndex,
                this.IgnoreMute,
                this.TriggerGainValue,
                this.TriggerGainAbove,
                this.SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the provided Regularity and Regular.
        /// </summary>
        public void SendNewSettingsFromNewRegularityRegular(AssignerRegularity newRegularity, int newRegular)
        {
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,             
                newRegularity,
                newRegular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.IgnoreMute,
                this.TriggerGainValue,
                this.TriggerGainAbove,
                this.SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Keeps the current Regularity and replaces only Regular.
        /// </summary>
        public void SendNewSettingsFromNewRegular(int newRegular)
        {
            this.SendNewSettingsFromNewRegularityRegular(this.Regularity, newRegular);
        }

        public void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode)
        {
            // A null node, or a node whose item gives no function id, sends nothing; otherwise
            // both Regularity and Regular come from that function id.
            NetworkFunctionId actionId = (funcNode != null) ? funcNode.Item.GetFunctionId() : null;
            if (actionId != null)
            {
                this.SendNewSettingsFromNewRegularityRegular(actionId.Regularity, actionId.Regular);
            }
        }

        #endregion

        #region IEventModuleSettings methods
        /// <summary>
        /// Only the SourceStatusIsIgnored value is replaced by the argument, and the
        /// null-conditional call sends nothing when no committer is set.
        /// </summary>
        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
               EventRoutingId,
               ModuleRoutingId,
               IsEnabled,
               State,
               Regularity,
               Regular,
               IgnoreRegular,
               FaderIndex,
               IgnoreMute,
               TriggerGainValue,
               TriggerGainAbove,
               eventIgnoresSourceStatus);

            m_settingsCommitter?.CommitEventModuleSettings(eventArgs);
        }

        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // The argument is a disabled flag while the args carry an enabled flag, so it is
            // negated: passing false sends IsEnabled true.
            var eventArgs = new FaderEventSourceSettingsValueEventArgs(
               this.EventRoutingId,
               this.ModuleRoutingId,
               !eventModuleDisabled,
               this.State,
               this.Regularity,
               this.Regular,
               this.IgnoreRegular,
               this.FaderIndex,
               this.IgnoreMute,
               this.TriggerGainValue,
               this.TriggerGainAbove,
               this.SourceStatusIsIgnored);

            m_settingsCommitter?.CommitEventModuleSettings(eventArgs);
        }
        #endregion
    }
}
