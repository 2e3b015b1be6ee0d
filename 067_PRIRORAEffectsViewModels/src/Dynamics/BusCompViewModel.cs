/*
 * Builds the view model for a bus compressor effect panel out of a fixed set of child controls:
 * LED switches for solo, external key and each attack, release and ratio choice, selectable
 * real-value controls each paired with a label display, a compression meter and an effect-in
 * switch. The constructor creates every control once and registers all of them as children, and
 * the public properties only hand back those same instances. LoadInScope later binds each instance
 * to an assigner scope under a string name, so it relies on the constructor having run first and
 * on the properties keeping the instances it created.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    /// <summary>
    /// Acts both as a container of child view models and as an ILoadsInAssignerScope implementation
    /// over the same control instances, so a control added in the constructor but left out of
    /// LoadInScope becomes a child that is never given a name in the scope.
    /// </summary>
    public class BusCompViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Assigner Controls

        /// <summary>
        /// Readonly, so these can only be set in the constructor; each is assigned inside the array
        /// passed to AddChildren, which stores the instance here and hands it to the container in
        /// one expression.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel solo;
        private readonly LedSwitchAssignerControlViewModel useExternalKey;
        private readonly SelectableRealAssignerControlData mix;
        private readonly LabelDisplayViewModel mixLabel;
        private readonly SelectableRealAssignerControlData inputGain;
        private readonly LabelDisplayViewModel inputGainLabel;
        private readonly SelectableRealAssignerControlData threshold;
        private readonly LabelDisplayViewModel thresholdLabel;
        private readonly SelectableRealAssignerControlData makeUp;
        private readonly LabelDisplayViewModel makeUpLabel;
        private readonly SelectableRealAssignerControlData scHpfFreq;
        private readonly LabelDisplayViewModel scHpfFreqLabel;
        /// <summary>
        /// Six attack switches kept as independent controls; nothing in this class makes them
        /// mutually exclusive.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel attackThirtyMs;
        private readonly LedSwitchAssignerControlViewModel attackTenMs;
        private readonly LedSwitchAssignerControlViewModel attackThreeMs;
        private readonly LedSwitchAssignerControlViewModel attackOneMs;
        private readonly LedSwitchAssignerControlViewModel attackPointThreeMs;
        private readonly LedSwitchAssignerControlViewModel attackPointOneMs;
        /// <summary>
        /// Five release switches, held the same way as the attack switches.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel releaseAuto;
        private readonly LedSwitchAssignerControlViewModel releaseOnePointTwoSec;
        private readonly LedSwitchAssignerControlViewModel releasePointSixSec;
        private readonly LedSwitchAssignerControlViewModel releasePointThreeSec;
        private readonly LedSwitchAssignerControlViewModel releasePointOneSec;
        /// <summary>
        /// Three ratio switches, likewise independent of each other in this class.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel ratioTwenty;
        private readonly LedSwitchAssignerControlViewModel ratioFour;
        private readonly LedSwitchAssignerControlViewModel ratioTwo;

        #endregion // Private Assigner Controls

        /// <summary>
        /// Creates each control exactly once; because the fields are readonly and the two
        /// auto-properties have private setters, the instances registered as children here stay the
        /// ones LoadInScope later names.
        /// </summary>
        public BusCompViewModel()
        {
            // The array holds 28 controls, the same 28 that LoadInScope names; its order is the
            // child order, and it differs from the LoadInScope order, where the ScHpfFreq pair
            // comes before the meter rather than after it.
            AddChildren(new UIFramework.ViewModel[] {
                solo = new LedSwitchAssignerControlViewModel(),
                useExternalKey = new LedSwitchAssignerControlViewModel(),
                mix = new SelectableRealAssignerControlData(),
                mixLabel = new LabelDisplayViewModel(),
                inputGain = new SelectableRealAssignerControlData(),
                inputGainLabel = new LabelDisplayViewModel(),
                threshold = new SelectableRealAssignerControlData(),
                thresholdLabel = new LabelDisplayViewModel(),
                makeUp = new SelectableRealAssignerControlData(),
                makeUpLabel = new LabelDisplayViewModel(),
                attackThirtyMs = new LedSwitchAssignerControlViewModel(),
                attackTenMs = new LedSwitchAssignerControlViewModel(),
                attackThreeMs = new LedSwitchAssignerControlViewModel(),
                attackOneMs = new LedSwitchAssignerControlViewModel(),
                attackPointThreeMs = new LedSwitchAssignerControlViewModel(),
                attackPointOneMs = new LedSwitchAssignerControlViewModel(),
                releaseAuto = new LedSwitchAssignerControlViewModel(),
                releaseOnePointTwoSec = new LedSwitchAssignerControlViewModel(),
                releasePointSixSec = new LedSwitchAssignerControlViewModel(),
                releasePointThreeSec = new LedSwitchAssignerControlViewModel(),
                releasePointOneSec = new LedSwitchAssignerControlViewModel(),
                ratioTwenty = new LedSwitchAssignerControlViewModel(),
                ratioFour = new LedSwitchAssignerControlViewModel(),
                ratioTwo = new LedSwitchAssignerControlViewModel(),
                CompressionMeter = new MeterViewModel(),
                scHpfFreq = new SelectableRealAssignerControlData(),
                scHpfFreqLabel = new LabelDisplayViewModel(),
                EffectIn = new LedSwitchAssignerControlViewModel()
            });
        }


        /// <summary>
        /// Fixed rack type for this view model; it does not depend on any control state.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.BusComp;

        /// <summary>
        /// Constant relative image path; the doubled backslashes are C# escapes, so the resulting
        /// string holds single backslashes as separators.
        /// </summary>
        public string SmallScreenImage => "Dynamics\\BusCompressor\\5_7SS_PRIRORA_BusComp_Banner_2019.png";
        
        #region Public Assigner Controls

        /// <summary>
        /// Each expression-bodied property returns its readonly field, so callers always get the
        /// instance that was registered as a child.
        /// </summary>
        public LedSwitchAssignerControlViewModel Solo => solo;
        
        public LedSwitchAssignerControlViewModel UseExternalKey => useExternalKey;
        public SelectableRealAssignerControlData Mix => mix;
        public LabelDisplayViewModel MixLabel => mixLabel;
        public SelectableRealAssignerControlData InputGain => inputGain;
        public LabelDisplayViewModel InputGainLabel => inputGainLabel;
        public SelectableRealAssignerControlData Threshold => threshold;
        public LabelDisplayViewModel ThresholdLabel => thresholdLabel;
        public SelectableRealAssignerControlData MakeUp => makeUp;
        public LabelDisplayViewModel MakeUpLabel => makeUpLabel;
        public SelectableRealAssignerControlData ScHpfFreq => scHpfFreq;
        public LabelDisplayViewModel ScHpfFreqLabel => scHpfFreqLabel;
        public LedSwitchAssignerControlViewModel AttackThirtyMs => attackThirtyMs;
        public LedSwitchAssignerControlViewModel AttackTenMs => attackTenMs;
        public LedSwitchAssignerControlViewModel AttackThreeMs => attackThreeMs;
        public LedSwitchAssignerControlViewModel AttackOneMs => attackOneMs;
        public LedSwitchAssignerControlViewModel AttackPointThreeMs => attackPointThreeMs;
        public LedSwitchAssignerControlViewModel AttackPointOneMs => attackPointOneMs;
        public LedSwitchAssignerControlViewModel ReleaseAuto => releaseAuto;
        public LedSwitchAssignerControlViewModel ReleaseOnePointTwoSec => releaseOnePointTwoSec;
        public LedSwitchAssignerControlViewModel ReleasePointSixSec => releasePointSixSec;
        public LedSwitchAssignerControlViewModel ReleasePointThreeSec => releasePointThreeSec;
        public LedSwitchAssignerControlViewModel ReleasePointOneSec => releasePointOneSec;
        public LedSwitchAssignerControlViewModel RatioTwenty => ratioTwenty;
        public LedSwitchAssignerControlViewModel RatioFour => ratioFour;
        public LedSwitchAssignerControlViewModel RatioTwo => ratioTwo;

        /// <summary>
        /// Unlike the other controls, EffectIn and CompressionMeter have no backing field declared
        /// here; their private setters are written only in the constructor's array.
        /// </summary>
        public LedSwitchAssignerControlViewModel EffectIn { get; private set; }
        
        /// <summary>
        /// The only meter in this class; it is passed to BuildAssignerControls alongside the
        /// switches, so it must also implement IBuildsAssignerControl.
        /// </summary>
        public MeterViewModel CompressionMeter { get; private set; }

        #endregion // Public Assigner Controls

        #region ILoadsInAssignerScope Implementation

        /// <summary>
        /// Virtual, so a derived class can replace or extend the binding; an override that skips
        /// the base call leaves these controls unnamed in the scope, and a null assignerScope
        /// throws NullReferenceException on the first call.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            // The collection initializer calls Dictionary.Add for each pair, so listing the same
            // control twice throws ArgumentException before BuildAssignerControls runs; the
            // strings are the names each control is bound under and here match the property names.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string> {
                {Solo, "Solo"},
                {UseExternalKey, "UseExternalKey"},
                {Mix, "Mix"},
                {MixLabel, "MixLabel"},
                {InputGain, "InputGain"},
                {InputGainLabel, "InputGainLabel"},
                {Threshold, "Threshold"},
                {ThresholdLabel, "ThresholdLabel"},
                {MakeUp, "MakeUp"},
                {MakeUpLabel, "MakeUpLabel"},
                {AttackThirtyMs, "AttackThirtyMs"},
                {AttackTenMs, "AttackTenMs"},
                {AttackThreeMs, "AttackThreeMs"},
                {AttackOneMs, "AttackOneMs"},
                {AttackPointThreeMs, "AttackPointThreeMs"},
                {AttackPointOneMs, "AttackPointOneMs"},
                {ReleaseAuto, "ReleaseAuto"},
                {ReleaseOnePointTwoSec, "ReleaseOnePointTwoSec"},
                {ReleasePointSixSec, "ReleasePointSixSec"},
                {ReleasePointThreeSec, "ReleasePointThreeSec"},
                {ReleasePointOneSec, "ReleasePointOneSec"},
                {RatioTwenty, "RatioTwenty"},
                {RatioFour, "RatioFour"},
                {RatioTwo, "RatioTwo"},
                {ScHpfFreq, "ScHpfFreq"},
                {ScHpfFreqLabel, "ScHpfFreqLabel"},
                {CompressionMeter, "CompressionMeter"},
                {EffectIn, "EffectIn"}
            });
        }

        #endregion // ILoadsInAssignerScope Implementation
    }
}
