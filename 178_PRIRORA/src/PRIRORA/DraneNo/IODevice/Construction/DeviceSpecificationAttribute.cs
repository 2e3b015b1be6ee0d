/*
 * Declares a device's IO capabilities as an attribute and lets callers read them back from any
 * object. Six constructor arguments fix the audio, GPI and AES input and output counts. Settable
 * properties add the protocol flags and the sensor, PSU and fan counts. The static GetValue reads
 * one value from the attribute on an object.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    public class DeviceSpecificationAttribute : Attribute
    {
        private readonly ushort m_audioInputCount;

        private readonly ushort m_audioOutputCount;

        private readonly ushort m_gpiInputCount;

        private readonly ushort m_gpiOutputCount;

        private readonly ushort m_aesInputCount;

        private readonly ushort m_aesOutputCount;

        /// <summary>
        /// Every count defaults to zero, so a device lists only the IO kinds it has, for example
        /// audioInputCount: 8 alone.
        /// </summary>
        public DeviceSpecificationAttribute(ushort audioInputCount = 0, ushort audioOutputCount = 0, ushort gpiInputCount = 0, ushort gpiOutputCount = 0, ushort aesInputCount = 0, ushort aesOutputCount = 0)
        {
            m_audioInputCount = audioInputCount;
            m_audioOutputCount = audioOutputCount;
            m_gpiInputCount = gpiInputCount;
            m_gpiOutputCount = gpiOutputCount;
            m_aesInputCount = aesInputCount;
            m_aesOutputCount = aesOutputCount;
        }

        public bool ImplementsPriroraConMonProtocol { get; set; }

        public bool ImplementsRedNetConMonProtocol { get; set; }

        public ushort AudioInputCount => m_audioInputCount;

        public ushort AudioOutputCount => m_audioOutputCount;

        /// <summary>
        /// True when either direction has a channel, so 0 inputs and 2 outputs still count as audio
        /// IO.
        /// </summary>
        public bool AnyAudioIO => AudioInputCount != 0 || AudioOutputCount != 0;

        public ushort GpiInputCount => m_gpiInputCount;

        public ushort GpiOutputCount => m_gpiOutputCount;

        public bool AnyGpiIO => GpiInputCount != 0 || GpiOutputCount != 0;

        public ushort AesInputCount => m_aesInputCount;

        public ushort AesOutputCount => m_aesOutputCount;

        public bool AnyAesIO => AesInputCount != 0 || AesOutputCount != 0;

        public ushort TemperatureSensorCount { get; set; }

        public ushort PsuCount { get; set; }

        public ushort FanCount { get; set; }

        /// <summary>
        /// The selector picks one property, such as a =&gt; a.FanCount, and default(TValue) is
        /// supplied as the fallback for the lookup helper.
        /// </summary>
        public static TValue GetValue<TValue>(object obj, Func<DeviceSpecificationAttribute, TValue> valueGetter) => AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
    }
}
