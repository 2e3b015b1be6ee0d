using RedNetStageBox.Driver;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.RedNetStageBox.Driver
{
    /// <summary>
    /// Composes the driver infrastructure/service implementations.
    /// </summary>
    public static class DriverComposer
    {
        /// <summary>
        /// Registers the MP8R driver factory.
        /// </summary>
        private static void RegisterFactories()
        {
            // The classification passed here supplies the model id and manufacturer id used to
            // match discovered devices to this driver.
            GlobalDanteDeviceDriversFactory.Instance.RegisterDeviceDriverFactories(new Mp8rDeviceDriver.Mp8rDeviceDriverFactory(new Mp8rDeviceClassification()));
        }

        /// <summary>
        /// Composes RedNet driver.
        /// </summary>
        public static void ComposeDriver()
        {
            // Must run before any MP8R device is discovered, or the unit will not be matched to
            // this driver.
            RegisterFactories();
        }
    }
}
