/*
 * Groups the controls of a de-esser effect panel into one container view model: three selectable
 * real-valued controls, six LED switches and an attenuation meter, plus three label displays when
 * requested. The constructor creates every child and registers it with the container. LoadInScope
 * then passes each child, paired with a string name, to the assigner scope. The constructor flag
 * is kept in a field so both steps agree on whether the labels exist. LoadInScope relies on the
 * properties the constructor has set.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    public class DeEsserViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Set once in the constructor and read again by LoadInScope, so the labels are either both
        /// created and built in scope, or neither.
        /// </summary>
        private readonly bool _makeLabelViewModels;

        public DeEsserViewModel(bool makeLabelViewModels = false)
        {
            _makeLabelViewModels = makeLabelViewModels;

            // Each property is assigned inside the argument list, so the same instances fill the
            // private setters and are registered as children.
            AddChildren(
                        Threshold = new SelectableRealAssignerControlData(),
                        Ratio = new SelectableRealAssignerControlData(),
                        Freq = new SelectableRealAssignerControlData(),
                        CompModeBandSplit = new LedSwitchAssignerControlViewModel(),
                        CompModeBroadBand = new LedSwitchAssignerControlViewModel(),
                        FilterTypeHighPass = new LedSwitchAssignerControlViewModel(),
                        FilterTypeBandPass = new LedSwitchAssignerControlViewModel(),
                        SideChainSolo = new LedSwitchAssignerControlViewModel(),
                        UseExternalKey = new LedSwitchAssignerControlViewModel(),
                        AttenuationMeter = new MeterViewModel());

            // When false, the three label properties keep their default null value.
            if (!_makeLabelViewModels) return;

            AddChildren(
                        ThresholdLabel = new LabelDisplayViewModel(),
                        RatioLabel = new LabelDisplayViewModel(),
                        FreqLabel = new LabelDisplayViewModel()
                        );
        }

        /// <summary>
        /// Fixed; every instance reports the Dynamics rack type.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.Dynamics;

        public SelectableRealAssignerControlData Threshold { get; private set; }
        public SelectableRealAssignerControlData Ratio { get; private set; }
        public SelectableRealAssignerControlData Freq { get; private set; }

        public LedSwitchAssignerControlViewModel CompModeBandSplit { get; private set; }
        public LedSwitchAssignerControlViewModel CompModeBroadBand { get; private set; }
        public LedSwitchAssignerControlViewModel FilterTypeHighPass { get; private set; }
        public LedSwitchAssignerControlViewModel FilterTypeBandPass { get; private set; }
        public LedSwitchAssignerControlViewModel SideChainSolo { get; private set; }
        public LedSwitchAssignerControlViewModel UseExternalKey { get; private set; }
        public MeterViewModel AttenuationMeter { get; private set; }

        public LabelDisplayViewModel ThresholdLabel { get; private set; }
        public LabelDisplayViewModel RatioLabel { get; private set; }
        public LabelDisplayViewModel FreqLabel { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Pairs each control with the name the scope builds it under.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Threshold, "Threshold" },
                { Ratio, "Ratio" },
                { Freq, "Freq" },
                { CompModeBandSplit, "Split" },
                { CompModeBroadBand, "Broad" },
                { FilterTypeHighPass, "HP" },
                { FilterTypeBandPass, "BP" },
                { SideChainSolo, "SideChainSoloButton" },
                { UseExternalKey, "UseExternalKeyButton" },
                { AttenuationMeter, "AttenuationMeter" }
            });

            // This guard is required. With labels off, their properties are null, and a Dictionary
            // initializer throws ArgumentNullException on a null key.
            if (!_makeLabelViewModels) return;
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { ThresholdLabel, "ThresholdDisplay" },
                { RatioLabel, "RatioDisplay" },
                { FreqLabel, "FreqDisplay" }
            });
        }
    }
}
