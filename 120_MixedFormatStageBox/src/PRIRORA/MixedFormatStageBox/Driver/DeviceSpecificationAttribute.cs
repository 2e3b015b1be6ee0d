using System;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// Adds mic, line-gain, GPO ownership and monitoring counts to the base device specification.
    /// </summary>
    public class DeviceSpecificationAttribute : DraneNo.IODevice.Construction.DeviceSpecificationAttribute
    {
        readonly UInt16[] m_audioInputsWithMic;
        readonly Boolean m_lineOnlyInputsHaveGain;
        private readonly bool m_gposHaveOwnership;

        public DeviceSpecificationAttribute(
            UInt16 audioInputCount = 0,
            UInt16 audioOutputCount = 0,
            UInt16[] audioInputsWithMic = null,
            Boolean lineOnlyInputsHaveGain = false,
            UInt16 gpiInputCount = 0,
            UInt16 gpiOutputCount = 0,
            bool gposHaveOwnership = true,
            UInt16 aesInputCount = 0,
            UInt16 aesOutputCount = 0,
            UInt16 temperatureSensorCount = 0,
            UInt16 psuCount = 0,
            UInt16 fanCount = 0
            )
            : base (audioInputCount, audioOutputCount, gpiInputCount, gpiOutputCount, aesInputCount, aesOutputCount)
        {
            TemperatureSensorCount = temperatureSensorCount;
            PsuCount = psuCount;
            FanCount = fanCount;
            m_lineOnlyInputsHaveGain = lineOnlyInputsHaveGain;
            // The array is stored by reference and may be null, meaning no input has a mic.
            m_audioInputsWithMic = audioInputsWithMic;
            m_gposHaveOwnership = gposHaveOwnership;
        }

        public UInt16[] AudioInputsWithMic
        {
            get { return m_audioInputsWithMic; }
        }

        public Boolean LineOnlyInputsHaveGain
        {
            get { return m_lineOnlyInputsHaveGain; }
        }

        public bool GposHaveOwnership
        {
            get { return m_gposHaveOwnership; }
        }

        /// <summary>
        /// Returns default(TValue) when obj carries no such attribute.
        /// </summary>
        public static TValue GetValue<TValue>(object obj, Func<DeviceSpecificationAttribute, TValue> valueGetter)
        {
            return AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
        }
    }
}
