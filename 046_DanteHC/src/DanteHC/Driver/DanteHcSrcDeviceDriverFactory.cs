/*
 * Factory that creates DanteHcSrcDeviceDriver instances for the global Dante driver registry. Its
 * constructor accepts only the SRC classification, which it exposes through DeviceClassification.
 * CreateDevice returns a new driver for each host and index it is given.
 */
using System;
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

namespace DanteHC.Driver
{
    internal class DanteHcSrcDeviceDriverFactory : DeviceDriverFactory
    {
        private readonly DanteDeviceClassification _factoryClassification;

        internal DanteHcSrcDeviceDriverFactory(DanteHcSrcDeviceClassification factoryClassification)
            : base()
        {
            _factoryClassification = factoryClassification;
        }

        public override DanteDeviceClassification DeviceClassification => _factoryClassification;
        public override System.Type DeviceType => typeof(DanteHcSrcDeviceDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new DanteHcSrcDeviceDriver(host, indexOnHost);
    }
}
