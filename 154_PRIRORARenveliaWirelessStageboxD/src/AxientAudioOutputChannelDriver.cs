/*
 * Models one audio output channel that carries only a name and a read-only label, with no
 * serial-controlled settings. Its serial host is stored and exposed but not linked to any
 * parameter here. Instances come only from BuildRange, which numbers a run of channels from a
 * starting index and gives them all the same serial host. BuildParameters must run before
 * NameParameter or LabelParameter return anything other than null.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.RenveliaWirelessStagebox.Driver
{
    public class AxientAudioOutputChannelDriver : AudioOutputChannel
    {
        [NotNull]
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RenveliaWirelessStagebox.Driver.AxientAudioOutputChannelDriver");

        [NotNull] private readonly IHostsSerialConnection _serialConnectionHost;
        private StringDeviceParameter _nameParameter;
        private StringDeviceParameter _labelParameter;

        [NotNull]
        public static AxientAudioOutputChannelDriver[] BuildRange([NotNull] Slot slot, ushort firstIONumber, ushort count, [NotNull] IHostsSerialConnection serialConnectionHost)
        {
            PriroraAssert.Assert(slot != null, "slot != null");
            // Numbers run from firstIONumber to firstIONumber + count - 1, so firstIONumber 1 with
            // count 2 gives channels 1 and 2; a count of 0 gives an empty array.
            var returnValue = Enumerable
                .Range(firstIONumber, count)
                .Select(number => new AxientAudioOutputChannelDriver(slot, number, serialConnectionHost)).ToArray();
            PriroraAssert.Assert(returnValue.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(PriroraAssert.ForAll(returnValue, c => c != null), "PriroraAssert.ForAll(returnValue, c => c != null)");
            return returnValue;
        }

        [NotNull]
        public IHostsSerialConnection SerialConnectionHost => _serialConnectionHost;

        /// <summary>
        /// Private, so channels can only be created through BuildRange.
        /// </summary>
        private AxientAudioOutputChannelDriver([NotNull] Slot slot, int number, [NotNull] IHostsSerialConnection serialConnectionHost)
            : base(new AudioChannelDomainsBuilder(slot, number, 1, IoStyle.Output))
        {
            _serialConnectionHost = serialConnectionHost;
        }

        public override void BuildParameters([NotNull] LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var list = new System.Collections.Generic.List<PRIRORA.IODevice.Parameter.DeviceParameter>();

            _nameParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));
            list.Add(_nameParameter);

            // The label is read-only, while the name parameter stays writable.
            _labelParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
            list.Add(_labelParameter);
            _labelParameter.UpdateReadOnly(this, true, true);

            list.ConfigureStatePropagationPolicy();

            // Attaching comes before RefreshName and the base call, so both see the name and label
            // parameters.
            AttachParameters(list.ToArray());
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        protected override string ParameterNamePrefix => "RenveliaWirelessStagebox.AudioOutput.";

        public override SeverityTraceSource Trace => traceSource;

        public override StringDeviceParameter NameParameter => _nameParameter;

        public override StringDeviceParameter LabelParameter => _labelParameter;
    }
}
