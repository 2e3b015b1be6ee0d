using GenericDanteDevice;

using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace PRIRORA.GenericDanteDevice
{
    /// <summary>
    /// Entry point class for the plug-in; it holds no state and only wires this driver into the
    /// shared drivers factory.
    /// </summary>
    public static class DriverComposer
    {
        /// <summary>
        /// Called when driver assembly is loaded. Registers driver factory object to global
        /// drivers factory class.
        /// </summary>
        public static void ComposeDriver()
        {
            // Each call registers a new factory instance.
            GlobalDanteDeviceDriversFactory.Instance
                .RegisterDeviceDriverFactory(
                    new GenericDeviceDriverFactory(new GenericDeviceClassification()));
        }
    }
}
