/*
 * Driver for one audio input channel whose settings are reached through a shared serial connection
 * host. BuildRange creates consecutive channels that all share that host. BuildParameters creates
 * name and label parameters plus microphone gain and phantom power parameters. It registers the
 * gain and phantom power parameters with the host, then attaches everything before handing over to
 * the base.
 */
using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.VelneVio.Driver.Construction;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.VelneVio.Driver
{
    public class AudioInputChannelDriver : AudioInputChannel
    {
        /// <summary>
        /// Every channel built in the same BuildRange call shares this host, and the serial
        /// parameters are registered with it.
        /// </summary>
        private readonly IHostsSerialConnection serialConnectionHost;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        public AudioInputChannelDriver(Slot slot, int number, IHostsSerialConnection serialConnectionHost)
            : base(new AudioChannelDomainsBuilder(slot, number, 1, IoStyle.Input))
        {
            this.serialConnectionHost = serialConnectionHost;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ANI22.Driver.AudioInputChannelDriver");

        /// <summary>
        /// This method is used to generate AudioInputChannelDrivers; it steadily increments each
        /// channel's Number parameter from <paramref name="firstIONumber"/> (inclusive).
        /// </summary>
        /// <param name="slot">Slot for hosting the AudioChannelDrivers.</param>
        /// <param name="firstIONumber">First IONumber.</param>
        /// <param name="count">Count of the range.</param>
        public static AudioInputChannelDriver[] BuildRange(Slot slot, ushort firstIONumber, ushort count, IHostsSerialConnection serialConnectionHost)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Enumerable.Range yields firstIONumber through firstIONumber + count - 1, e.g. first
            // 1 and count 2 give channels 1 and 2, and count 0 gives an empty array. Two ushort
            // values cannot push the range past int.MaxValue.
            var returnValue = Enumerable.Range(firstIONumber, count).Select(i => new AudioInputChannelDriver(slot, i, serialConnectionHost)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "One or more result entries are null.");

            return returnValue;
        }

        #region IHostsSerialConnection Implementation

        public IHostsSerialConnection SerialConnectionHost
        {
            get { return serialConnectionHost; }
        }

        protected override string ParameterNamePrefix
        {
            get { return "VelneVio.AudioInput."; }
        }

        public override SeverityTraceSource Trace => trace;

        #endregion

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = new System.Collections.Generic.List<DeviceParameter>();

            var name = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
            parameters.Add(name);
            var label = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
            parameters.Add(label);

            // After this, neither the host nor the user can change the label.
            label.UpdateReadOnly(this, ReadOnlyByHost: true, ReadOnlyByUser: true);

            // These are stored before attaching and RefreshName, so NameParameter and
            // LabelParameter return them from then on.
            nameParameter = name;
            labelParameter = label;

            // The serial key starts with the channel number, e.g. channel 2 gives "2 AUDIO_GAIN".
            // The allowed gain range is 0 to 51 dB.
            var gainSerialParam = new GainSerialDeviceParameter(this.BuildDeviceParameterContext("MicGain"), $"{Number} AUDIO_GAIN", new IONet.Parameters.DecibelRange { LowerLimitDecibels = 0, UpperLimitDecibels = 51 });

            parameters.Add(gainSerialParam);
            ((ISerialDeviceParameter)gainSerialParam).RegisterSerialConnectionHost(SerialConnectionHost);
            gainSerialParam.Colour = LedColourType.Green;
            gainSerialParam.IsSnapshottable = true;

            // This is keyed like the gain, e.g. "2 PHANTOM_PWR_ENABLE", and is passed "on" and
            // "off" as its two string arguments.
            var phantomPowerSerialParam = new BoolSerialDeviceParameter(this.BuildDeviceParameterContext("PhantomPower"), $"{Number} PHANTOM_PWR_ENABLE", "on", "off");

            parameters.Add(phantomPowerSerialParam);
            ((ISerialDeviceParameter)phantomPowerSerialParam).RegisterSerialConnectionHost(SerialConnectionHost);
            phantomPowerSerialParam.IsSnapshottable = true;

            // Gain and phantom power have no fields, so this list is the only reference to them
            // here.
            parameters.ConfigureStatePropagationPolicy();
            AttachParameters(parameters.ToArray());
            RefreshName();
            // localOwnershipParameter is only passed on; DeviceDriver.BuildIOParameters supplies
            // null.
            base.BuildParameters(localOwnershipParameter);
        }

        public override StringDeviceParameter NameParameter
        {
            get { return nameParameter; }
        }

        public override StringDeviceParameter LabelParameter
        {
            get { return labelParameter; }
        }
    }
}
