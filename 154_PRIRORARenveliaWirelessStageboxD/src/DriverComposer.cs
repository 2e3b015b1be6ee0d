/*
 * Registers the factories for the four supported receiver models with the global Dante driver
 * factory, each paired with its own classification object.
 */
using DanteFacade;

using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RenveliaWirelessStagebox.Driver.Construction;
using PRIRORA.RenveliaWirelessStagebox.Driver.Parameters;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
    {
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // All four factories are passed in one call, and each gets a newly created
            // classification instance.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new AD4D_DeviceDriver.Factory( new AD4D_DeviceClassification() )
                , new AD4Q_DeviceDriver.Factory( new AD4Q_DeviceClassification() )
                , new ULXD4D_DeviceDriver.DriverFactory( new ULXD4D_DeviceClassification() )
                , new ULXD4Q_DeviceDriver.DriverFactory( new ULXD4Q_DeviceClassification() )
            );
        }
    }
}
