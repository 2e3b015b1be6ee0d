/*
 * Generic factory base that reports the Dante classification given to its constructor and the
 * TDriver type argument as its device type. A concrete factory only picks both.
 */
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using System;

namespace SB_16_12.Driver
{
	internal abstract class SB_16_12_DriverFactory<TDriver> : DeviceDriverFactory
    {
		private readonly DanteDeviceClassification deviceClassification;

		protected SB_16_12_DriverFactory(DanteDeviceClassification deviceClassification)
		{
            this.deviceClassification = deviceClassification;
		}

		public override DanteDeviceClassification DeviceClassification
		{
			get
			{
				return deviceClassification;
			}
		}

		public override Type DeviceType
		{
			get
			{
				return typeof(TDriver);
			}
		}
	}
}
