/*
 * Groups three label displays and three LED switches, covering frequency, gain and Q, so they can
 * be named together in an assigner scope. The constructor creates all six controls and adds them
 * as children. LoadInScope later registers each one by a fixed name under the scope returned by
 * Extend("Labels."). Both steps work on the same six instances, which nothing replaces after
 * construction because every setter is private and only the constructor calls it.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class BandParameterValueLabelsViewModel :
        ContainerViewModel,
        ILoadsInAssignerScope
    {
        #region Fields
        // Display controls
        private LabelDisplayViewModel frequencyDisplay;
        private LabelDisplayViewModel gainDisplay;
        private LabelDisplayViewModel qDisplay;
        // Custom labels switches
        private LedSwitchAssignerControlViewModel frequencySwitch;
        private LedSwitchAssignerControlViewModel gainSwitch;
        private LedSwitchAssignerControlViewModel qSwitch;
        #endregion Fields

        #region Construction
        public BandParameterValueLabelsViewModel()
        {
            // The properties are assigned inside the array initializer, so each control is stored
            // in its field and added as a child in one step. Elements are evaluated in the order
            // listed.
            AddChildren(new PRIRORA.UIFramework.ViewModel[] 
            {
                FrequencyDisplay = new LabelDisplayViewModel(),
                GainDisplay = new LabelDisplayViewModel(),
                QDisplay = new LabelDisplayViewModel(),
                FrequencySwitch = new LedSwitchAssignerControlViewModel(),
                GainSwitch = new LedSwitchAssignerControlViewModel(),
                QSwitch = new LedSwitchAssignerControlViewModel()
            });
        }
        #endregion Construction

        #region Properties
        public LabelDisplayViewModel FrequencyDisplay
        {
            get { return frequencyDisplay; }
            private set
            {
                frequencyDisplay = value;
            }
        }
        public LabelDisplayViewModel GainDisplay
        {
            get { return gainDisplay; }
            private set
            {
                gainDisplay = value;
            }
        }
        public LabelDisplayViewModel QDisplay
        {
            get { return qDisplay; }
            private set
            {
                qDisplay = value;
            }
        }
        public LedSwitchAssignerControlViewModel FrequencySwitch
        {
            get { return frequencySwitch; }
            private set
            {
                frequencySwitch = value;
            }
        }
        public LedSwitchAssignerControlViewModel GainSwitch
        {
            get { return gainSwitch; }
            private set
            {
                gainSwitch = value;
            }
        }
        public LedSwitchAssignerControlViewModel QSwitch
        {
            get { return qSwitch; }
            private set
            {
                qSwitch = value;
            }
        }
        #endregion Properties

        #region ILoadsInAssignerScope Members
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The dictionary keys are the control instances themselves, so adding the same control
            // twice would make the collection initializer throw ArgumentException. The string
            // values are the names each control gets inside the extended "Labels." scope.
            assignerScope.Extend("Labels.").BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                {
                    { FrequencyDisplay, "FrequencyDisplay" },
                    { GainDisplay, "GainDisplay" },
                    { QDisplay, "QDisplay" },
                    { FrequencySwitch, "FrequencySwitch" },
                    { GainSwitch, "GainSwitch" },
                    { QSwitch, "QSwitch" },
                });
        }
        #endregion ILoadsInAssignerScope Members
    }
}
