/*
 * Sets up the SB 16.12 driver through the single public entry ComposeDriver, which runs its steps
 * in a fixed order. It first registers the parameter id enums with Snapshot as known types. It
 * then runs the domain-builder registration steps. Last, it registers driver factories for the A
 * and B device variants with the global Dante driver factory.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.SB_16_12;

namespace PRIRORA.SB_16_12.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            Snapshot.AddKnownTypes(new[]
                                       {
                                           typeof (DeviceParameterId),
                                           typeof (AnalogueInputParameterId),
                                           typeof (AnalogueOutputParameterId),
                                           typeof (DigitalInputParameterId),
                                           typeof (DigitalOutputParameterId),
                                           typeof (ChannelSwitchInputParameterId)
                                       });
            RegisterPortHubDomainBuilders();
            RegisterNetComponentDomainBuilders();
            RegisterDeviceDriverFactories();
        }

        private static void RegisterPortHubDomainBuilders()
        {
        }

        private static void RegisterNetComponentDomainBuilders()
        {
        }

        private static void RegisterDeviceDriverFactories()
        {
            // Each factory gets its own classification instance: the A driver is created with the
            // A classification and the B driver with the B one.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new DeviceDriverFactory[]
                    {
                        new global::SB_16_12.Driver.SB_16_12_A_DeviceDriver.Factory(new SB_16_12_A_DeviceClassification()),
                        new global::SB_16_12.Driver.SB_16_12_B_DeviceDriver.Factory(new SB_16_12_B_DeviceClassification())
                    });
        }
    }
}
