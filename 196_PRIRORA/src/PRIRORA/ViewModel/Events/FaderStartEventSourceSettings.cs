/*
 * Holds the settings of a fader-start event source: the path (Regularity and Regular) that feeds
 * it, its fader index, whether mute is ignored, and a path name looked up from the engine.
 * Regularity, Regular, FaderIndex and IgnoreMute have private setters that only
 * UpdateFromEventArgs uses. A change to Regularity or Regular triggers requestFaderPathName, which
 * binds a shared assigner control to the path's PathLabel function. registerNamesFromFunctionId
 * then writes the reported long name into PathName. The SendNewSettings methods leave local
 * properties untouched: each builds complete args with one value altered and passes them to the
 * settings committer.
 */
using System;
using System.Collections.Generic;

// Common types on this project
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.ViewModel.Events
{
    public class FaderStartEventSourceSettings : EventSourceSettings
    {
        /// <summary>
        /// Static and keyed by ControlId, so all instances with the same event and module routing
        /// ids share one assigner control.
        /// </summary>
        static Dictionary<ControlId, AssignerLib.EventAssignerControl> s_pathNameControls = 
            new Dictionary<ControlId, AssignerLib.EventAssignerControl>();

        /// <summary>
        /// Per-instance flag that makes this instance subscribe to DisplayChanged only once, even
        /// though requestFaderPathName runs on every path change.
        /// </summary>
        private bool m_handlerEnabled = false;

        #region Regularity
        private AssignerRegularity m_regularity = AssignerRegularity.noRegularity;
        public AssignerRegularity Regularity
        {
            get { return m_regularity; }
            private set
            {
                if (m_regularity != value)
                {
                    m_regularity = value;
                    OnPropertyChanged("Regularity");
                    // Looks the path name up again. UpdateFromEventArgs sets Regularity before
                    // Regular, so changing both issues two requests, and the first one still uses
                    // the old Regular.
                    requestFaderPathName();
                }
            }
        }
        #endregion // Regularity

        #region Regular
        private int m_regular = 0;
        public int Regular
        {
            get { return m_regular; }
            private set
            {
                if (m_regular != value)
                {
                    m_regular = value;
                    OnPropertyChanged("Regular");
                    requestFaderPathName();
                }
            }
        }
        #endregion // Regular

        #region FaderIndex
        private int m_faderIndex = 0;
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
        #endregion // FaderIndex

        #region IgnoreMute
        private bool m_ignoreMute = false;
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
        #endregion // IgnoreMute

        #region PathName
        private string m_pathName;
        public string PathName
        {
            get { return m_pathName; }
            set
            {
                // A null current value always takes the new one. Otherwise Equals decides, so
                // assigning null over an existing name counts as a change.
                if (m_pathName == null ||
                    !m_pathName.Equals(value))
                {
                    m_pathName = value;
                    OnPropertyChanged("PathName");
                }
            }
        }
        #endregion // PathName

        private void requestFaderPathName()
        {
            // Cleared first so a stale name is not shown; it stays empty when no assignment is
            // made below.
            PathName = "";
            ControlId controlId = new ControlId("FaderStartSourcePathName",
                AssignerRegularity.eventSourceSetting, EventRoutingId, ModuleRoutingId);
            if (!s_pathNameControls.ContainsKey(controlId))
            {
                s_pathNameControls[controlId] = new AssignerLib.EventAssignerControl(controlId);
            }

            if (!m_handlerEnabled)
            {
                // First time.
                s_pathNameControls[controlId].DisplayChanged += registerNamesFromFunctionId;
                m_handlerEnabled = true;
            }

            // Only a real path is looked up. For example, Regularity noRegularity or Regular 0 (as
            // sent by SendNewSettingsFromUnlinking) skips the assignment and leaves PathName
            // empty.
            if (Regularity != AssignerRegularity.noRegularity && Regular > 0)
            {
                AssignerLib.Assigner.TheAssigner.AssignById(
                    controlId,
                    AssignerControlLocation.ui,
                    new FunctionId("PathLabel", Regularity, Regular, 0),
                    AssignerFunctionLocation.engine);
                // Asks the control to refresh its display; any name it reports through
                // DisplayChanged is written to PathName.
                s_pathNameControls[controlId].RefreshDisplay();
            }
        }

        private void registerNamesFromFunctionId(object sender, ValueEventArgs e)
        {
            // Display args of any other type are ignored, leaving PathName unchanged.
            NameDisplayValueEventArgs convertedArgs = (e as NameDisplayValueEventArgs);
            if (convertedArgs != null)
            {
                PathName = convertedArgs.LongName;
            }
        }

        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            // By the semantics of is, this is also true for subclasses of the args type.
            if (eventArgs is FaderStartEventSourceSettingsValueEventArgs)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);

            FaderStartEventSourceSettingsValueEventArgs convertedArgs = eventArgs
                as FaderStartEventSourceSettingsValueEventArgs;
            if (convertedArgs != null)
            {
                Regularity = convertedArgs.Regularity;
                Regular = convertedArgs.Regular;
                FaderIndex = convertedArgs.FaderIndex;
                IgnoreMute = convertedArgs.IgnoreMute;
            }
        }

        public void SendNewSettingsFromTogglingMute()
        {
            // Sends the inverted IgnoreMute with every other value as it stands now; IgnoreMute
            // itself is not changed here.
            FaderStartEventSourceSettingsValueEventArgs newArgs = new
                FaderStartEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, Regularity, Regular, FaderIndex, !IgnoreMute, SourceStatusIsIgnored);

            // With no committer, the new settings are not sent anywhere.
            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(newArgs);
            }
        }

        public void SendNewSettingsFromUnlinking()
        {
            // Unlinking sends noRegularity and Regular 0 while keeping the fader index, mute and
            // source-status settings.
            FaderStartEventSourceSettingsValueEventArgs faderStartArgs = new
                FaderStartEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, AssignerRegularity.noRegularity, 0, FaderIndex, IgnoreMute, SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(faderStartArgs);
            }
        }

        public override void SendNewSettingsAfterSourceStatusIsIgnoredChanged(bool eventIgnoresSourceStatus)
        {
            FaderStartEventSourceSettingsValueEventArgs faderStartArgs = new
                FaderStartEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                IsEnabled, State, Regularity, Regular, FaderIndex, IgnoreMute, eventIgnoresSourceStatus);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(faderStartArgs);
            }
        }

        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            // IsEnabled is the inverse of the flag passed in; for example, eventModuleDisabled
            // true sends IsEnabled false.
            FaderStartEventSourceSettingsValueEventArgs faderStartArgs = new
                FaderStartEventSourceSettingsValueEventArgs(EventRoutingId, ModuleRoutingId,
                !eventModuleDisabled, State, Regularity, Regular, FaderIndex, IgnoreMute, SourceStatusIsIgnored);

            if (m_settingsCommitter != null)
            {
                m_settingsCommitter.CommitEventModuleSettings(faderStartArgs);
            }
        }
    }
}
