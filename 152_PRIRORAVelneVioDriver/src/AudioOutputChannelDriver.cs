/*
 * Driver for one audio output channel. Unlike the input channel, it builds only a name and a label
 * parameter, with the label read-only for both host and user. It keeps the serial connection host
 * it is given and exposes it through SerialConnectionHost.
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
    public class AudioOutputChannelDriver : AudioOutputChannel
    {
        private readonly IHostsSerialConnection serialConnectionHost;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        /// <summary>
        /// The constructor is private, so BuildRange is the only way to create output channels.
        /// </summary>
        private AudioOutputChannelDriver(Slot slot, int number, IHostsSerialConnection serialConnectionHost)
            : base(new AudioChannelDomainsBuilder(slot, number, 1, IoStyle.Output))
        {
            this.serialConnectionHost = serialConnectionHost;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("ANI22.Driver.AudioOutputChannelDriver");

        /// <summary>
        /// This method is used to generate AudioOutputChannelDrivers; it steadily increments each
        /// channel's Number parameter from <paramref name="firstIONumber"/> (inclusive).
        /// </summary>
        /// <param name="slot">Slot for hosting the AudioChannelDrivers.</param>
        /// <param name="firstIONumber">First IONumber.</param>
        /// <param name="count">Count of the range.</param>
        public static AudioOutputChannelDriver[] BuildRange(Slot slot, ushort firstIONumber, ushort count, IHostsSerialConnection serialConnectionHost)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // Numbers run from firstIONumber for count channels, e.g. first 1 and count 2 give
            // channels 1 and 2, and count 0 yields an empty array. Every channel gets the same
            // serial connection host.
            var returnValue = Enumerable.Range(firstIONumber, count).Select(i => new AudioOutputChannelDriver(slot, i, serialConnectionHost)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            // Both checks hold because the Select creates a new channel for each number.
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");

            return returnValue;
        }

        #region IHostsSerialConnection Implementation

        public IHostsSerialConnection SerialConnectionHost
        {
            get { return serialConnectionHost; }
        }

        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = new System.Collections.Generic.List<DeviceParameter>();

            var name = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
            parameters.Add(name);
            
            var label = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
            parameters.Add(label);

            // After this, neither the host nor the user may change the label.
            label.UpdateReadOnly(this, ReadOnlyByHost: true, ReadOnlyByUser: true);

            // The fields are set before attaching and RefreshName, so the NameParameter and
            // LabelParameter overrides return the built parameters from then on.
            nameParameter = name;
            labelParameter = label;
            parameters.ConfigureStatePropagationPolicy();
            AttachParameters(parameters.ToArray());
            RefreshName();
            // DeviceDriver.BuildIOParameters calls this with null as localOwnershipParameter,
            // which is only passed on to the base.
            base.BuildParameters(localOwnershipParameter);
        }

        #endregion

        protected override string ParameterNamePrefix
        {
            get { return "VelneVio.AudioOutput."; }
        }

        public override SeverityTraceSource Trace => trace;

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
