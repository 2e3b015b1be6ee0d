/*
 * Abstract factory base that keeps the device classification passed at construction and reports
 * typeof(T0) as the device type. Subclasses add CreateDevice.
 */
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary> 
    /// A device driver factory for SB_32_24 Devices
    /// </summary>
    internal abstract class RegistryProviderPaneEditor<T0> : DeviceDriverFactory
    {
        /// <summary>
        /// Set once in the constructor and returned unchanged by DeviceClassification.
        /// </summary>
        private readonly DanteDeviceClassification _deviceClassification;

        protected RegistryProviderPaneEditor(DanteDeviceClassification deviceClassification)
        {
            _deviceClassification = deviceClassification;
        }

        public override DanteDeviceClassification DeviceClassification
        {
            get { return _deviceClassification; }
        }

        public override System.Type DeviceType
        {
            get { return typeof(T0); }
        } 
    }
}
