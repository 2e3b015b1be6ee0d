using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Dynamics
{
    /// <summary>
    /// The gate's traffic light meter and the LED that shows it is in, as one unit (the small-screen gate loads it in
    /// its own scope; the full gate panel, RackGateViewModel, holds the same two controls itself).
    /// </summary>
    public class GateMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public GateMeterViewModel()
        {
            AddChildren(
                TrafficLightMeter = new MeterViewModel(),
                TrafficLightMeterIn = new LedAssignerControlViewModel());
        }

        public MeterViewModel TrafficLightMeter { get; }

        public LedAssignerControlViewModel TrafficLightMeterIn { get; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { TrafficLightMeter, "TrafficLightMeter" },
                { TrafficLightMeterIn, "TrafficLightMeterIn" },
            });
        }
    }
}
