/*
 * Supplies ServerServicePaneEditor drivers for the DanteHC classification: the constructor stores
 * the classification, DeviceType reports the driver type and CreateDevice builds one driver for
 * each host and index.
 */
using System;
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteHC.Driver
{
    internal class DeploymentTreePaneEditor : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification deviceClassification;

        internal DeploymentTreePaneEditor(DanteHcDeviceClassification deviceClassification)
        {
            this.deviceClassification = deviceClassification;
        }

        public override DanteDeviceClassification DeviceClassification  =>
            deviceClassification;

        /// <summary>
        /// Must name the type CreateDevice returns, or the reported type and the built driver
        /// disagree.
        /// </summary>
        public override Type DeviceType  =>
            typeof(ServerServicePaneEditor);

        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
        {
            return new ServerServicePaneEditor(host, indexOnHost);
        }
    }
}
