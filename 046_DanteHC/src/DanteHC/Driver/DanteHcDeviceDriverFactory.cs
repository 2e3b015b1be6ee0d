/*
 * Factory that the global Dante driver registry uses to create DanteHcDeviceDriver instances. It
 * keeps the classification it is given, typed as the base DanteDeviceClassification. Each
 * CreateDevice call builds a new driver for the given host and index.
 */
using PRIRORA.DanteHC.Driver;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;

using System;

namespace DanteHC.Driver
{
	internal class DanteHcDeviceDriverFactory : DeviceDriverFactory
	{
        private readonly DanteDeviceClassification _factoryClassification;

		internal DanteHcDeviceDriverFactory(DanteHcDeviceClassification factoryClassification) : base()
		{
            _factoryClassification = factoryClassification;
		}

		public override DanteDeviceClassification DeviceClassification => _factoryClassification;
		public override Type DeviceType => typeof(DanteHcDeviceDriver);
		protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new DanteHcDeviceDriver(host, indexOnHost);
    }
}
