/*
 * Holds the gate rack's controls: several LED switches, a MeterViewModel with an LED control
 * beside it, and a SelectableRealAssignerControlData for each of the seven numeric parameters. The
 * constructor creates each control and passes it to AddChildren. LoadInScope then binds the same
 * instances to an AssignerScope by name in one BuildAssignerControls call, and that call includes
 * the meter. Unlike RackGateSmallScreenViewModel, this view has no separate label view models and
 * no GateMeterViewModel.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
namespace PRIRORA.Effects.ViewModels.Dynamics
{
    public class RackGateViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Assignments inside the AddChildren call set the get-only properties, so all fifteen
        /// controls are non-null by the time LoadInScope reads them.
        /// </summary>
        public RackGateViewModel() => AddChildren(
            RmsMode = new LedSwitchAssignerControlViewModel(),
            PeakMode = new LedSwitchAssignerControlViewModel(),
            TrafficLightMeter = new MeterViewModel(),
            TrafficLightMeterIn = new LedAssignerControlViewModel(),
            FiltersIn = new LedSwitchAssignerControlViewModel(),
            Solo = new LedSwitchAssignerControlViewModel(),
            ExternalSideChain = new LedSwitchAssignerControlViewModel(),
            HpfFrequency = new SelectableRealAssignerControlData(),
            LpfFrequency = new SelectableRealAssignerControlData(),
            Threshold = new SelectableRealAssignerControlData(),
            Attack = new SelectableRealAssignerControlData(),
            Hold = new SelectableRealAssignerControlData(),
            Release = new SelectableRealAssignerControlData(),
            Range = new SelectableRealAssignerControlData(),
            DuckMode = new LedSwitchAssignerControlViewModel()
            );

        /// <summary>
        /// Fixed at Gate for every instance and independent of any control state.
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.Gate;
        public LedSwitchAssignerControlViewModel RmsMode { get; }
        public LedSwitchAssignerControlViewModel PeakMode { get; }
        public MeterViewModel TrafficLightMeter { get; }
        public LedAssignerControlViewModel TrafficLightMeterIn { get; }
        public LedSwitchAssignerControlViewModel FiltersIn { get; }
        public LedSwitchAssignerControlViewModel Solo { get; }
        public LedSwitchAssignerControlViewModel ExternalSideChain { get; }
        public SelectableRealAssignerControlData HpfFrequency { get; }
        public SelectableRealAssignerControlData LpfFrequency { get; }
        public SelectableRealAssignerControlData Threshold { get; }
        public SelectableRealAssignerControlData Attack { get; }
        public SelectableRealAssignerControlData Hold { get; }
        public SelectableRealAssignerControlData Release { get; }
        public SelectableRealAssignerControlData Range { get; }
        public LedSwitchAssignerControlViewModel DuckMode { get; }

        /// <summary>
        /// Expression-bodied, so everything is bound in a single map. Each key is a distinct
        /// control instance, since a repeated key would make the initializer's Add throw. Solo is
        /// bound under "SideChainSolo" and ExternalSideChain under "ExtSideChain", not under their
        /// property names.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope) => assignerScope.BuildAssignerControls(
            new Dictionary<IBuildsAssignerControl, string>
                {
                    {RmsMode, "RMSMode"},
                    {PeakMode, "PeakMode"},
                    {TrafficLightMeter, "TrafficLightMeter"},
                    {TrafficLightMeterIn, "TrafficLightMeterIn"},
                    {FiltersIn, "FiltersIn"},
                    {Solo, "SideChainSolo"},
                    {ExternalSideChain, "ExtSideChain"},
                    {HpfFrequency, "HpfFreq"},
                    {LpfFrequency, "LpfFreq"},
                    {Threshold, "Threshold"},
                    {Attack, "Attack"},
                    {Hold, "Hold"},
                    {Release, "Release"},
                    {Range, "Range"},
                    {DuckMode, "DuckMode"}
                });
    }
}
