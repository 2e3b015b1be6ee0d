/*
 * Declares the hardware counts of an SB_16_12 device as an attribute. The six audio, GPI and AES
 * counts go to the base attribute, and the Dante module count is kept here. GetValue reads any of
 * these counts from an object through AttributeHelpers.
 */
using System;
using PRIRORA.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_16_12.Driver
{
	public class SB_16_12_SpecificationAttribute : DeviceSpecificationAttribute
	{
		private readonly ushort m_danteModuleCount;

		public SB_16_12_SpecificationAttribute(ushort audioInputCount = 0, ushort audioOutputCount = 0, ushort gpiInputCount = 0, ushort gpiOutputCount = 0, ushort aesInputCount = 0, ushort aesOutputCount = 0, ushort danteModuleCount = 0) : base(audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, aesInputCount, aesOutputCount)
		{
			// Sensor, PSU and fan counts are fixed, whatever arguments are given.
			base.TemperatureSensorCount = 1;
			base.PsuCount = 2;
			base.FanCount = 1;
			this.m_danteModuleCount = danteModuleCount;
		}

		public ushort DanteModuleCount
		{
			get
			{
				return this.m_danteModuleCount;
			}
		}

		/// <summary>
		/// default(TValue) is handed to the helper as the fallback; for ushort that is 0, which the
		/// driver takes as "build nothing".
		/// </summary>
		public static TValue GetValue<TValue>(object obj, Func<SB_16_12_SpecificationAttribute, TValue> valueGetter)
		{
			return AttributeHelpers.GetValueFromAttribute<SB_16_12_SpecificationAttribute, TValue>(obj, valueGetter, default(TValue));
		}
	}
}
