/*
 * Builds the controls for a small-screen gate panel, giving most numeric parameters a
 * LabelDisplayViewModel alongside the control and adding a GateMeterViewModel. The constructor
 * creates every control once and hands them all to AddChildren. LoadInScope later passes the same
 * instances to an AssignerScope, each keyed to a name string. Construction must come before
 * LoadInScope, which only reads the properties the constructor set.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
namespace PRIRORA.Effects.ViewModels.Dynamics
{
    public class RackGateSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Each assignment inside the argument list both sets a get-only property and passes the
        /// new instance to AddChildren, so every property is non-null once construction ends.
        /// </summary>
        public RackGateSmallScreenViewModel() => AddChildren(
            RmsMode = new LedSwitchAssignerControlViewModel(),
            PeakMode = new LedSwitchAssignerControlViewModel(),
            FiltersIn = new LedSwitchAssignerControlViewModel(),
            Solo = new LedSwitchAssignerControlViewModel(),
            ExternalSideChain = new LedSwitchAssignerControlViewModel(),
            HpfFrequency = new RealAssignerControlViewModel(),
            HpfFreqLabel = new LabelDisplayViewModel(),
            LpfFrequency = new RealAssignerControlViewModel(),
            LpfFreqLabel = new LabelDisplayViewModel(),
            Threshold = new RealAssignerControlViewModel(),
            ThresholdLabel = new LabelDisplayViewModel(),
            Attack = new RealAssignerControlViewModel(),
            AttackLabel = new LabelDisplayViewModel(),
            Hold = new RealAssignerControlViewModel(),
            HoldLabel = new LabelDisplayViewModel(),
            Release = new RealAssignerControlViewModel(),
            ReleaseLabel = new LabelDisplayViewModel(),
            Range = new RealAssignerControlViewModel(),
            RangeLabel = new LabelDisplayViewModel(),
            GateMeter = new GateMeterViewModel(),
            DuckMode = new LedSwitchAssignerControlViewModel()
           );


        /// <summary>
        /// A constant relative image path that does not depend on any control state.
        /// </summary>
        public string RackGateImage => "Dynamics\\Gate\\Gat-visual-57.png";
        public LedSwitchAssignerControlViewModel RmsMode { get; }
        public LedSwitchAssignerControlViewModel PeakMode { get; }
        public LedSwitchAssignerControlViewModel FiltersIn { get; }
        public LedSwitchAssignerControlViewModel Solo { get; }
        public LedSwitchAssignerControlViewModel ExternalSideChain { get; }
        public RealAssignerControlViewModel HpfFrequency { get; }
        public LabelDisplayViewModel HpfFreqLabel { get; }
        public RealAssignerControlViewModel LpfFrequency { get; }
        public LabelDisplayViewModel LpfFreqLabel { get; }
        public RealAssignerControlViewModel Threshold { get; }
        public LabelDisplayViewModel ThresholdLabel { get; }
        public RealAssignerControlViewModel Attack { get; }
        public LabelDisplayViewModel AttackLabel { get; }
        public RealAssignerControlViewModel Hold { get; }
        public LabelDisplayViewModel HoldLabel { get; }
        public RealAssignerControlViewModel Release { get; }
        public LabelDisplayViewModel ReleaseLabel { get; }
        public RealAssignerControlViewModel Range { get; }
        public LabelDisplayViewModel RangeLabel { get; }
        public GateMeterViewModel GateMeter { get; }
        public LedSwitchAssignerControlViewModel DuckMode { get; }

        /// <summary>
        /// Virtual, so a derived view can override how these controls are bound to the scope.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            // Each control except GateMeter is keyed by its own instance, so each must be a
            // distinct object, because the dictionary initializer calls Add, which throws on a
            // repeated key. The name strings do not always match the property names: Solo maps to
            // "SideChainSolo", and RackGateViewModel uses "ExtSideChain" where this map uses
            // "ExternalSideChain", so take care when copying names between the two maps.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { RmsMode, "RMSMode" },
                { PeakMode, "PeakMode" },
                { FiltersIn, "FiltersIn" },
                { Solo, "SideChainSolo" },
                { ExternalSideChain, "ExternalSideChain" },
                { HpfFrequency, "HpfFreq" },
                { HpfFreqLabel, "HpfFreqDisplay" },
                { LpfFrequency, "LpfFreq" },
                { LpfFreqLabel, "LpfFreqDisplay" },
                { Threshold, "Threshold" },
                { ThresholdLabel, "ThresholdDisplay" },
                { Attack, "Attack" },
                { AttackLabel, "AttackDisplay" },
                { Hold, "Hold" },
                { HoldLabel, "HoldDisplay" },
                { Release, "Release" },
                { ReleaseLabel, "ReleaseDisplay" },
                { Range, "Range" },
                { RangeLabel, "RangeDisplay" },
                { DuckMode, "DuckMode" }
            });
            // GateMeter is left out of the control map and handed to ExtendAndLoad as an
            // ILoadsInAssignerScope rather than as an IBuildsAssignerControl.
            assignerScope.ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope> { { "", GateMeter } });
        }
    }
}
