using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;

    /// <summary>
    /// View model for the de-noiser: threshold, six band gains, the range switches and the attack and release speed switches. The control names are those of its panel in the effects container
    /// (065's effects control groups); each value control also gives its "Select" control.
    /// </summary>
    public class DeNoiserViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// When makeLabelViewModel is true each value control also gets a label display, named after the control
        /// with "Label" added.
        /// </summary>
        public DeNoiserViewModel(bool makeLabelViewModel = false)
        {
            MakeLabelViewModel = makeLabelViewModel;
            AddChildren(new ViewModel[]
            {
                Threshold = new SelectableRealAssignerControlData(),
                Gain1 = new SelectableRealAssignerControlData(),
                Gain2 = new SelectableRealAssignerControlData(),
                Gain3 = new SelectableRealAssignerControlData(),
                Gain4 = new SelectableRealAssignerControlData(),
                Gain5 = new SelectableRealAssignerControlData(),
                Gain6 = new SelectableRealAssignerControlData(),
                RangeLow = new LedSwitchAssignerControlViewModel(),
                RangeLowMid = new LedSwitchAssignerControlViewModel(),
                RangeMid = new LedSwitchAssignerControlViewModel(),
                RangeMidHigh = new LedSwitchAssignerControlViewModel(),
                RangeHigh = new LedSwitchAssignerControlViewModel(),
                RangeFull = new LedSwitchAssignerControlViewModel(),
                FastAttack = new LedSwitchAssignerControlViewModel(),
                SlowAttack = new LedSwitchAssignerControlViewModel(),
                FastRelease = new LedSwitchAssignerControlViewModel(),
                SlowRelease = new LedSwitchAssignerControlViewModel(),
            });
            if (MakeLabelViewModel)
            {
                AddChildren(new ViewModel[]
                {
                    ThresholdLabel = new LabelDisplayViewModel(),
                    Gain1Label = new LabelDisplayViewModel(),
                    Gain2Label = new LabelDisplayViewModel(),
                    Gain3Label = new LabelDisplayViewModel(),
                    Gain4Label = new LabelDisplayViewModel(),
                    Gain5Label = new LabelDisplayViewModel(),
                    Gain6Label = new LabelDisplayViewModel(),
                });
            }
        }

        public EffectsRackType EffectType { get { return EffectsRackType.DeNoiser; } }

        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Gain1 { get; private set; }
        public SelectableRealAssignerControlData Gain2 { get; private set; }
        public SelectableRealAssignerControlData Gain3 { get; private set; }
        public SelectableRealAssignerControlData Gain4 { get; private set; }
        public SelectableRealAssignerControlData Gain5 { get; private set; }
        public SelectableRealAssignerControlData Gain6 { get; private set; }
        public LedSwitchAssignerControlViewModel RangeLow { get; private set; }
        public LedSwitchAssignerControlViewModel RangeLowMid { get; private set; }
        public LedSwitchAssignerControlViewModel RangeMid { get; private set; }
        public LedSwitchAssignerControlViewModel RangeMidHigh { get; private set; }
        public LedSwitchAssignerControlViewModel RangeHigh { get; private set; }
        public LedSwitchAssignerControlViewModel RangeFull { get; private set; }
        public LedSwitchAssignerControlViewModel FastAttack { get; private set; }
        public LedSwitchAssignerControlViewModel SlowAttack { get; private set; }
        public LedSwitchAssignerControlViewModel FastRelease { get; private set; }
        public LedSwitchAssignerControlViewModel SlowRelease { get; private set; }

        public LabelDisplayViewModel ThresholdLabel { get; private set; }
        public LabelDisplayViewModel Gain1Label { get; private set; }
        public LabelDisplayViewModel Gain2Label { get; private set; }
        public LabelDisplayViewModel Gain3Label { get; private set; }
        public LabelDisplayViewModel Gain4Label { get; private set; }
        public LabelDisplayViewModel Gain5Label { get; private set; }
        public LabelDisplayViewModel Gain6Label { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Threshold, "Threshold" },
                { Gain1, "Gain1" },
                { Gain2, "Gain2" },
                { Gain3, "Gain3" },
                { Gain4, "Gain4" },
                { Gain5, "Gain5" },
                { Gain6, "Gain6" },
                { RangeLow, "RangeLow" },
                { RangeLowMid, "RangeLowMid" },
                { RangeMid, "RangeMid" },
                { RangeMidHigh, "RangeMidHigh" },
                { RangeHigh, "RangeHigh" },
                { RangeFull, "RangeFull" },
                { FastAttack, "FastAttack" },
                { SlowAttack, "SlowAttack" },
                { FastRelease, "FastRelease" },
                { SlowRelease, "SlowRelease" },
            });

            // The labels exist only when they were made; a null key would throw.
            if (MakeLabelViewModel)
            {
                assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { ThresholdLabel, "ThresholdLabel" },
                    { Gain1Label, "Gain1Label" },
                    { Gain2Label, "Gain2Label" },
                    { Gain3Label, "Gain3Label" },
                    { Gain4Label, "Gain4Label" },
                    { Gain5Label, "Gain5Label" },
                    { Gain6Label, "Gain6Label" },
                });
            }
        }

        private readonly bool MakeLabelViewModel;
    }
}
