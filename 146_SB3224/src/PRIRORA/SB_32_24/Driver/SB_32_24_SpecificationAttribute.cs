/*
 * Describes a device's hardware to the construction framework. The constructor passes the audio,
 * GPI and AES counts to the base attribute, fixes the temperature sensor, PSU and fan counts, and
 * keeps the Dante module and channel switch counts. Every count defaults to 0, so a driver that
 * names only some counts gets 0 for the rest. GetValue reads a value from the attribute on an
 * object through AttributeHelpers, with default(TValue) as the fallback.
 */
using System;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.SB_32_24.Driver
{
    public class SB_32_24_SpecificationAttribute : DeviceSpecificationAttribute
    {
        private readonly ushort m_danteModuleCount;
        private readonly ushort m_channelSwitchCount;

        public SB_32_24_SpecificationAttribute(
            ushort audioInputCount = 0,
            ushort audioOutputCount = 0,
            ushort gpiInputCount = 0,
            ushort gpiOutputCount = 0,
            ushort aesInputCount = 0,
            ushort aesOutputCount = 0,
            ushort danteModuleCount = 0,
            ushort channelSwitchCount = 0
            ) : base(
                audioInputCount,
                audioOutputCount,
                gpiInputCount,
                gpiOutputCount,
                aesInputCount,
                aesOutputCount
                )
        {
            // These three counts are set here whatever arguments are given: one temperature
            // sensor, two PSUs and two fans.
            TemperatureSensorCount = 1;
            PsuCount = 2;
            FanCount = 2;
            m_danteModuleCount = danteModuleCount;
            m_channelSwitchCount = channelSwitchCount;
        }

        public ushort DanteModuleCount
        {
            get { return m_danteModuleCount; }
        }

        public ushort ChannelSwitchCount
        {
            get { return m_channelSwitchCount; }
        }

        /// <summary>
        /// The base driver reads DanteModuleCount and ChannelSwitchCount through this method, and
        /// it treats a result of 0 as "build nothing".
        /// </summary>
        public static TValue GetValue<TValue>(
            object obj, Func<SB_32_24_SpecificationAttribute, TValue> valueGetter)
        {
            return AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
        }
    }
}
