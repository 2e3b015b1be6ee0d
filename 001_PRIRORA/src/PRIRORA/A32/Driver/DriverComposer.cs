/*
 * Registers an A32 driver factory, paired with a new A32 classification, with the global Dante
 * device-driver factory.
 */
using PRIRORA.A32.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.A32.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new DeviceDriver.Factory(new DeviceClassification()));
        }
    }
}
