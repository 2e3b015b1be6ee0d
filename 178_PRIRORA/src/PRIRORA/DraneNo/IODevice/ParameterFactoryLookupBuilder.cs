/*
 * Registers parameter-factory lookups for fans, power supplies and temperature sensors with the
 * shared repository, as a shared exported bootstrap component.
 */
using System.ComponentModel.Composition;
using static PRIRORA.DraneNo.IODevice.FanDriver;
using PRIRORA.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DraneNo.IODevice
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof (IServerBootstrapComponent))]
    public class ParameterFactoryLookupBuilder : ServerBootstrapComponent
    {
        public ParameterFactoryLookupBuilder()
        {
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups
            (
                new FanParameterFactoryLookup(),
                new PsuDriver.PsuParameterFactoryLookup(),
                new TemperatureSensorDriver.TemperatureSensorParameterFactoryLookup()
            );
        }
    }
}
