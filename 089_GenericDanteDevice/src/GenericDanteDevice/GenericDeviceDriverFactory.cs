/*
 * Factory that pairs a supplied Generic classification with the GenericDanteDeviceDriver type, and
 * builds a new driver for the given host and index each time CreateDevice is called.
 */
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace GenericDanteDevice
{
    internal class GenericDeviceDriverFactory : DeviceDriverFactory
    {
        internal GenericDeviceDriverFactory(GenericDeviceClassification deviceClassification) { myDeviceClassification = deviceClassification; }
        /// <summary>
        /// Typed as the base classification, though the constructor accepts only the Generic
        /// subclass.
        /// </summary>
        private readonly DanteDeviceClassification myDeviceClassification;
        
        public override DanteDeviceClassification DeviceClassification => myDeviceClassification;
        public override System.Type DeviceType => typeof(GenericDanteDeviceDriver);


        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return new GenericDanteDeviceDriver(host, indexOnHost);
        }

    }
}
