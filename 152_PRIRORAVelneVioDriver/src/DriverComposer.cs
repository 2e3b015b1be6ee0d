/*
 * Registers the ANI22, ANI4IN and ANI4OUT driver factories with the global factory instance in one
 * call. Each factory is given a new instance of its matching device classification.
 */
using PRIRORA.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.VelneVio.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new ANI22_DeviceDriver.ANI22_DeviceDriverFactory(new ANI22_DeviceClassification()),
                new ANI4IN_DeviceDriver.FactoryCtr(new ANI4IN_DeviceClassification()),
                new ANI4OUT_DeviceDriver.FactoryCtr(new ANI4OUT_DeviceClassification()));
        }
    }
}
