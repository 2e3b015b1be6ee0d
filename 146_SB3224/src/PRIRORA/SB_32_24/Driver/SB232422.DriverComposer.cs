/*
 * Sets up the driver's shared registrations through ComposeDriver, in a fixed order. First the
 * parameter-id enum types are registered with Snapshot, then the parameter factory lookups, then
 * the ownership step, which does nothing yet, and finally the device driver factories.
 */
using SB_32_24.Driver;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Control;

namespace PRIRORA.SB_32_24.Driver
{
    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // support things like control sets that include multiple types in a single set
            Snapshot.AddKnownTypes(typeof(DeviceParameterId), typeof(AnalogueInputParameterId), typeof(AnalogueOutputParameterId), typeof(DigitalInputParameterId), typeof(DigitalOutputParameterId), typeof(ChannelSwitchInputParameterId));

            RegisterParameters();
            RegisterOwnership();

            RegisterDeviceDriverFactories();
        }

        private static void RegisterParameters()
        {
            // Registers every lookup in ParameterFactoryLookups.All with the shared repository.
            ParameterFactoryRepository.Instance.RegisterParameterFactoryLookups(ParameterFactoryLookups.All);
        }

        private static void RegisterOwnership()
        {
            // nothing yet
        }

        private static void RegisterDeviceDriverFactories()
        {
            // Registers one factory per hardware variant, A and B, each paired with its own device
            // classification object.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(new SB_32_24_A_DeviceDriver.Factory(new SB_32_24_A_DeviceClassification()),
                                                                                new SB_32_24_B_DeviceDriver.Factory(new SB_32_24_B_DeviceClassification())
                                                                                );
        }
    }
}
