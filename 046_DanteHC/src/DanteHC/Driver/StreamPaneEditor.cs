/*
 * Supplies PackageStreamPaneEditor drivers for the Dante HC SRC classification: the constructor
 * stores the classification, DeviceType reports the driver type and CreateDevice builds one driver
 * for each host and index.
 */
using System;
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteHC.Driver
{
    internal class StreamPaneEditor : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification deviceClassification;

        internal StreamPaneEditor(DanteHcSrcDeviceClassification deviceClassification)
        {
            this.deviceClassification = deviceClassification;
        }

        public override DanteDeviceClassification DeviceClassification  =>
            deviceClassification;

        /// <summary>
        /// Must name the type CreateDevice returns.
        /// </summary>
        public override Type DeviceType  =>
            typeof(PackageStreamPaneEditor);

        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return new PackageStreamPaneEditor(host, indexOnHost);
        }
    }
}
