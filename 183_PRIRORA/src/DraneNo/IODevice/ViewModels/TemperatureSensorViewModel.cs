/*
 * View model for one temperature sensor, indexed by Number, holding its current value and
 * over-heat threshold as integer controls bound through assignable control ids under the
 * Temperature. scope prefix.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.PriroraVendor;

namespace PRIRORA.DraneNo.IODevice.ViewModels
{
    [ScopeNamePrefix("Temperature.")]
    public sealed class TemperatureSensorViewModel : ContainerViewModel
	{
        public TemperatureSensorViewModel()
        {
            // The properties are assigned inside the array, so both children exist and are
            // registered in a single AddChildren call.
            AddChildren(new ViewModel[] {
                ValueInCelsius = new RealAsIntAssignerControlViewModel(),
                OverHeatThresholdInCelsius = new RealAsIntAssignerControlViewModel()
            });
        }

        [ScopeIndexSpecifierProperty]
        public int Number { get; set; }

        [AssignableControl("Value", "Tempest.Temp.ValueInCelsius")]
        public RealAsIntAssignerControlViewModel ValueInCelsius { get; private set; }

        [AssignableControl("OverHeatThreshold", "Tempest.Temp.OverHeatThresholdInCelsius")]
        public RealAsIntAssignerControlViewModel OverHeatThresholdInCelsius { get; private set; }
	}
}
