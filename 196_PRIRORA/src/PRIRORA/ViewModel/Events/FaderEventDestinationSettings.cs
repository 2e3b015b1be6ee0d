/*
 * Holds the fader-specific settings of one event destination and turns user edits into outgoing
 * settings messages. UpdateFromEventArgs copies incoming
 * FaderEventDestinationSettingsValueEventArgs into change-notifying properties. A change of
 * Regularity or Regular rebuilds the path name through an assigner control, which reports the name
 * back to HandlePathNameDisplay. Each SendNewSettings method builds a complete args object from
 * the current values with one field replaced and hands it to the inherited settings committer,
 * leaving the local properties untouched. Path-name controls live in a static dictionary shared by
 * all instances of this class.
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
    /// Code behind event ViewModel for the EventDestination View in the Event Manager.
    /// </summary>
    public class FaderEventDestinationSettings : EventDestinationSettings, IFaderEventModuleSettings
    {
        #region Members
        private AssignerRegularity m_regularity;
        private int m_regular;
        private bool m_ignoreRegular;
        private int m_faderIndex;
        private double m_gainValue;
        private FaderDestinationOption m_option;

        private string m_pathName;
        /// <summary>
        /// Shared by every instance and keyed by a ControlId built from the routing ids, so two
        /// settings objects with the same EventRoutingId and ModuleRoutingId reuse one control;
        /// entries are added here and never removed.
        /// </summary>
        private static Dictionary<ControlId, EventAssignerControl> s_pathNameControls = new Dictionary<ControlId, EventAssignerControl>();
        #endregion

        #region Constructors

        public FaderEventDestinationSettings()
        {
            
        }

        #endregion

        #region ViewModelAttributes

        /// <summary>
        /// The setter is private, so within this class Regularity changes only through
        /// UpdateFromEventArgs, and each real change reassigns the path-name control.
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
        /// Same rule as Regularity: a change refreshes the path name, using whatever Regularity is
        /// set at that moment.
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

        public double GainValue
        {
            get { return m_gainValue; }
            private set
            {
                if (m_gainValue != value)
                {
                    m_gainValue = value;
                    OnPropertyChanged("GainValue");
                }
            }
        }

        public FaderDestinationOption Option
        {
            get { return m_option; }
            set
            {
                if (value != m_option)
                {
                    m_option = value;
                    OnPropertyChanged("Option");
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Lets the caller check the args type before calling UpdateFromEventArgs; only the fader
        /// destination args type matches.
        /// </summary>
        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            return eventArgs is FaderEventDestinationSettingsValueEventArgs;
        }

        /// <summary>
        /// Implements <see cref="EventModuleSettings.UpdateFromEventArgs"/>
        /// </summary>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // The base update runs first. The fader fields are copied only when the args have the
            // fader type, so other args update only the base fields.
            base.UpdateFromEventArgs(eventArgs);
            FaderEventDestinationSettingsValueEventArgs typedEventArgs = eventArgs as FaderEventDestinationSettingsValueEventArgs;
            if (typedEventArgs != null)
            {
                // Regularity is set before Regular, and each change triggers UpdatePathNameText,
                // so when both change the first refresh sees the old Regular. For example, going
                // from None/0 to a real regularity with Regular 3, the first pass skips the
                // assignment because Regular is still 0, and the second pass assigns PathLabel
                // with Regular 3.
                Regularity = typedEventArgs.Regularity;
                Regular = typedEventArgs.Regular;
                IgnoreRegular = typedEventArgs.IgnoreRegular;
                FaderIndex = typedEventArgs.FaderIndex;
                GainValue = typedEventArgs.GainValue;
                Option = typedEventArgs.Option;
            }
        }

        /// <summary>
        /// Returns the path fader menu from the shared menu manager, the same menu the fader source
        /// settings use.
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
                // A null current name always counts as a change, so the first assignment raises
                // PropertyChanged even when the new value is also null or empty.
                if (m_pathName == null || !m_pathName.Equals(value))
                {
                    m_pathName = value;
                    OnPropertyChanged("PathName");
                }
            }
        }

        /// <summary>
        /// Set after the first subscription, so an instance adds its handler to DisplayChanged
        /// once, however often the path name is refreshed.
        /// </summary>
        private bool m_pathNameSubscribed;
        /// <summary>
        /// Update the displayed text follows in current Regularity/Regular.
        /// </summary>
        private void UpdatePathNameText()
        {
            // The name is cleared first, so it stays empty when no valid regularity and regular
            // are set, or until the control reports a new name.
            PathName="";
            // The key uses the Inactive regularity and the routing ids, not the current
            // Regularity/Regular, so the same control is reused while the assigned function
            // changes.
            ControlId key = new ControlId("FaderDestinationPathName", AssignerRegularity.Inactive, this.EventRoutingId, this.ModuleRoutingId);
            if(!s_pathNameControls.ContainsKey(key))
            {
                s_pathNameControls[key] = new EventAssignerControl(key);
            }
            if (!m_pathNameSubscribed)
            {
                s_pathNameControls[key].DisplayChanged += this.HandlePathNameDisplay;
                m_pathNameSubscribed = true;
            }

            // A path label is assigned only for a real regularity and a positive Regular; for
            // example, Regular 0 or AssignerRegularity.None leaves the name empty.
            if (m_regularity != AssignerRegularity.None && m_regular > 0)
            {
                Assigner.TheAssigner.AssignById(key, AssignerControlLocation.SimplSharpOrHost, new FunctionId("PathLabel", m_regularity, m_regular, 0), AssignerFunctionLocation.Basic);
                s_pathNameControls[key].RefreshDisplay();
            }
        }

        /// <summary>
        /// Receives display updates from the path-name control and keeps only the long name; other
        /// args types are ignored.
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
        public void SendNewSettingsFromNewGain(double newGainValue)
        {
            FaderEventDestinationSettingsValueEventArgs eventArgs = new FaderEventDestinationSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                newGainValue,
                this.Option);

            // With no committer, the new settings are dropped and nothing is sent.
            if(m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the opposite IgnoreRegular.
        /// </summary>
        public void SendNewSettingsFromTogglingIgnoreRegular()
        {
            FaderEventDestinationSettingsValueEventArgs eventArgs = new FaderEventDestinationSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                !this.IgnoreRegular,
                this.FaderIndex,
                this.GainValue,
                this.Option);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Send new EventModuleSettings with current params but the provided option.
        /// </summary>
        public void SendNewSettingsFromNewOption(FaderDestinationOption option)
        {
            FaderEventDestinationSettingsValueEventArgs eventArgs = new FaderEventDestinationSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.GainValue,
                option);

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
            FaderEventDestinationSettingsValueEventArgs eventArgs = new FaderEventDestinationSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                this.IsEnabled,
                this.State,             
                newRegularity,
                newRegular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.GainValue,
                this.Option);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }

        /// <summary>
        /// Keeps the current Regularity and changes only Regular.
        /// </summary>
        public void SendNewSettingsFromNewRegular(int newRegular)
        {
            this.SendNewSettingsFromNewRegularityRegular(this.Regularity, newRegular);
        }

        public void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode)
        {
            // A null menu node, or a node whose item yields no function id, sends nothing;
            // otherwise the function's regularity and regular are committed.
            NetworkFunctionId actionId = (funcNode != null) ? funcNode.Item.GetFunctionId() : null;
            if (actionId != null)
            {
                this.SendNewSettingsFromNewRegularityRegular(actionId.Regularity, actionId.Regular);
            }
        }
        #endregion
        #region IEventModuleSettings methods
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // The args carry an enabled flag, so the disabled flag is inverted: passing true sends
            // IsEnabled false.
            FaderEventDestinationSettingsValueEventArgs eventArgs = new FaderEventDestinationSettingsValueEventArgs(
                this.EventRoutingId,
                this.ModuleRoutingId,
                !eventModuleDisabled,
                this.State,
                this.Regularity,
                this.Regular,
                this.IgnoreRegular,
                this.FaderIndex,
                this.GainValue,
                this.Option);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(eventArgs);
            }
        }
        #endregion

    }
}
