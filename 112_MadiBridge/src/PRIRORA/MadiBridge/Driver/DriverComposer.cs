/*
 * Entry point that readies the MADI Bridge driver. It first registers the two parameter-id types
 * with snapshot handling, then runs the empty extension step, and then registers a factory built
 * with a fresh classification.
 */
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.MadiBridge.Driver {
    public static class DriverComposer {
        public static void ComposeDriver() {
            Snapshot.AddKnownTypes(
                new[]
                {
                    typeof(DeviceParameterId),
                    typeof(GpiOutputParameterId),
                });
            ComposeExtensions();
            RegisterDeviceDriverFactory();
        }

        private static void ComposeExtensions() { }

        private static void RegisterDeviceDriverFactory() {
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactory(new global::MadiBridge.Driver.MadiBridgeDeviceDriverFactory(new MadiBridgeDeviceClassification()));
        }
    }
}
