/*
 * Describes a driver's hardware layout as an attribute. The first constructor passes the audio,
 * GPIO and AES counts to the base attribute and keeps the sensor, PSU and fan counts, the mic
 * input list, the line-gain flag and the GPO ownership flag. The second constructor only stores
 * the named values. GetValue reads a value through a selector.
 */
using System;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public class DeviceSpecificationAttribute : DraneNo.IODevice.Construction.DeviceSpecificationAttribute
    {
        /// <summary>
        /// Input numbers with a mic, stored and returned as the same array, so a change made by any
        /// holder shows through AudioInputsWithMic; null is allowed.
        /// </summary>
        readonly UInt16[] m_audioInputsWithMic;
        readonly Boolean m_lineOnlyInputsHaveGain;
        /// <summary>
        /// True by default in the first constructor; the second constructor leaves it false, as it
        /// also leaves the mic list null and the line-gain flag false.
        /// </summary>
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
            // These three are set on inherited properties, while the base constructor receives
            // only the six audio, GPIO and AES counts.
            TemperatureSensorCount = temperatureSensorCount;
            PsuCount = psuCount;
            FanCount = fanCount;
            m_lineOnlyInputsHaveGain = lineOnlyInputsHaveGain;
            m_audioInputsWithMic = audioInputsWithMic;
            m_gposHaveOwnership = gposHaveOwnership;
        }

        /// <summary>
        /// The named form the A32 driver (001) declares its layout with: each value is kept under the
        /// name its caller gives it. Nothing reads these into the counts above (which stay zero), so a
        /// driver declared this way builds no channels from them. The counts are <see cref="UInt32"/>
        /// so that positional callers keep binding to the constructor above.
        /// </summary>
        public DeviceSpecificationAttribute(
            UInt32 MicrophoneInputs,
            UInt32 LineInputs,
            UInt16[] DanteInputs,
            Boolean HasAnalogOutputs,
            UInt32 MicrophoneOutputs,
            UInt32 LineOutputs,
            Boolean HasPhonesOutput,
            UInt32 DanteOutputs,
            UInt32 ScenesCount,
            UInt32 BoardDescriptionStringSize,
            UInt32 FwVersionStringSize,
            UInt32 StatusElements)
        {
            // Each value is stored as given, with no range checks; DanteInputs, for example, may
            // be null.
            this.MicrophoneInputs = MicrophoneInputs;
            this.LineInputs = LineInputs;
            this.DanteInputs = DanteInputs;
            this.HasAnalogOutputs = HasAnalogOutputs;
            this.MicrophoneOutputs = MicrophoneOutputs;
            this.LineOutputs = LineOutputs;
            this.HasPhonesOutput = HasPhonesOutput;
            this.DanteOutputs = DanteOutputs;
            this.ScenesCount = ScenesCount;
            this.BoardDescriptionStringSize = BoardDescriptionStringSize;
            this.FwVersionStringSize = FwVersionStringSize;
            this.StatusElements = StatusElements;
        }

        public UInt32 MicrophoneInputs { get; }
        public UInt32 LineInputs { get; }
        public UInt16[] DanteInputs { get; }
        public Boolean HasAnalogOutputs { get; }
        public UInt32 MicrophoneOutputs { get; }
        public UInt32 LineOutputs { get; }
        public Boolean HasPhonesOutput { get; }
        public UInt32 DanteOutputs { get; }
        public UInt32 ScenesCount { get; }
        public UInt32 BoardDescriptionStringSize { get; }
        public UInt32 FwVersionStringSize { get; }
        public UInt32 StatusElements { get; }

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
        /// Forwards obj and the selector, such as a =&gt; a.GposHaveOwnership, to
        /// AttributeHelpers.GetValueFromAttribute with default(TValue) as the default value. That
        /// default is false for bool and null for an array.
        /// </summary>
        public static TValue GetValue<TValue>(object obj, Func<DeviceSpecificationAttribute, TValue> valueGetter)
        {
            return AttributeHelpers.GetValueFromAttribute(obj, valueGetter, default(TValue));
        }
    }
}
