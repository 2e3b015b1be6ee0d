/*
 * Sets up the stage-box driver in a fixed order: register the parameter id types with Snapshot,
 * run the first and second stages, then register the device driver factories.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using Models;

    using PRIRORA.IODevice.Snapshotting;
    using DraneNo.IODevice.Construction;

    public static class DriverComposer
    {
        public static void ComposeDriver()
        {
            // Known types are added before any driver factory is registered.
            Snapshot.AddKnownTypes(typeof(DeviceParameterId), typeof(AnalogueInputParameterId), typeof(AnalogueOutputParameterId), typeof(GpiOutputParameterId));
            RunFirstStage();
            RunSecondStage();
            RegisterDeviceDriverFactories();
        }

        private static void RunFirstStage()
        {
        }

        private static void RunSecondStage()
        {
        }

        private static void RegisterDeviceDriverFactories()
        {
            // Registers four factories, compensated and uncompensated eight in/out and sixteen in,
            // each built with its own classification object.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(
                new global::DanteStageBox.Driver.UncompensatedEightInOutDeviceDriver.Exporter(new UncompensatedEightInOutClassification()),
                new global::DanteStageBox.Driver.CompensatedEightInOutDeviceDriver.Exporter(new CompensatedEightInOutClassification()),
                new global::DanteStageBox.Driver.UncompensatedSixteenInDeviceDriver.Factory(new UncompensatedSixteenInClassification()),
                new global::DanteStageBox.Driver.CompensatedSixteenInDeviceDriver.Exporter(new CompensatedSixteenInClassification())
            );
        }
    }
}
