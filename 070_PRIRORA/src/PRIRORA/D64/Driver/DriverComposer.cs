/*
 * Registers the D64 driver factory, paired with a new classification, in the global device driver
 * factory registry.
 */
using JetBrains.Annotations;
using PRIRORA.D64.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.D64.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new DeviceDriver.Factory(new DeviceClassification()));
        }
    }
}
