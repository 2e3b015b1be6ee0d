/*
 * Drives the SB 32.24 B model, which has 32 compensated analogue inputs. BuildDeviceParameters
 * creates the device-level parameters and the local ownership enforcer. The IO is then built with
 * AnalogueAudioIOBuilder. HandleBuiltAndRegisteredIO wires each input channel to those parameters:
 * its gain range follows the operating level, its disable parameters feed one logical OR and its
 * flag parameters feed another. AttachDeviceParameters attaches the stored parameter list to the
 * net host after the base parameters.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Control;
using PRIRORA.SB_32_24;
using PRIRORA.DraneNo.IODevice.Ownership;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Only audioInputCount is given, so the Dante module and channel switch counts stay 0 and the
    /// base driver builds neither.
    /// </summary>
    [SB_32_24_Specification(
        audioInputCount: 32,
        ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 32.24 B", false)]
    [DeviceContracts]
    internal sealed class SB_32_24_B_DeviceDriver : SB_32_24_DeviceDriverBase
    {
        /// <summary>
        /// Holds every value from the built parameter dictionary; it is filled by
        /// BuildDeviceParameters and read by AttachDeviceParameters.
        /// </summary>
        private List<DeviceParameter> deviceParameters;
        private IBuildsPriroraConMonDeviceParameters conMonParametersBuilder;
        /// <summary>
        /// Holds the AnyAttentionEngaged parameter; it collects each input's DisableParameter.
        /// </summary>
        private LogicalOrDeviceParameter inputSwitchLogicalOr;
        /// <summary>
        /// Holds the AnySignalClipped parameter; it collects every flag parameter of every input.
        /// </summary>
        private LogicalOrDeviceParameter inputSwitchesLogicalOr;
        private LocalOwnershipStateDeviceParameter localOwnershipStateParameter;
        /// <summary>
        /// Holds the OperatingLevel parameter, which each input uses to set its gain range.
        /// </summary>
        private IntDeviceParameter inputIntParameter;

        public SB_32_24_B_DeviceDriver(
            IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");
        /// <summary>
        /// This second trace source is created at Information level, unlike s_trace.
        /// </summary>
        private static readonly SeverityTraceSource s_infoTrace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

        public override SeverityTraceSource Trace => s_trace;

        public override SeverityTraceSource InfoTrace => s_infoTrace;

        public override string ParameterNamePrefix => "SB_32_24.DeviceB.";

        /// <summary>
        /// This property and GetLocalOwnershipStateParameter both return the same field, which
        /// stays null until BuildDeviceParameters runs.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => localOwnershipStateParameter;

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new AnalogueAudioIOBuilder();
        }

        /// <summary>
        /// Returns null even though the attribute sets ImplementsPriroraConMonProtocol.
        /// </summary>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return null;
        }

        protected override void HandleBuiltAndRegisteredIO()
        {
            // Every input in this Audio collection must be a CompensatedInputChannelDriver,
            // because all three steps below cast to that type.
            DeviceIOCollection audioIO = GetDeviceIOCollection(SubHostId.Audio);
            UpdateInputChannels(audioIO);
            RegisterInputSwitchParameters(audioIO);
            RegisterInputSwitchesParameters(audioIO);

            // The base handling is called only after the inputs have been wired to the device
            // parameters.
            base.HandleBuiltAndRegisteredIO();
        }

        /// <summary>
        /// Builds the device's own parameters (<see cref="CompensatedDeviceParameterId"/>), which the box
        /// reports, and its ownership. Runs before the IO is built.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            // Builds a dictionary keyed by CompensatedDeviceParameterId; each cast below throws if
            // the built parameter has a different type.
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<CompensatedDeviceParameterId>(this);
            inputIntParameter = (IntDeviceParameter)parameters[CompensatedDeviceParameterId.OperatingLevel];
            inputSwitchesLogicalOr = (LogicalOrDeviceParameter)parameters[CompensatedDeviceParameterId.AnySignalClipped];
            inputSwitchLogicalOr = (LogicalOrDeviceParameter)parameters[CompensatedDeviceParameterId.AnyAttentionEngaged];
            localOwnershipStateParameter = (LocalOwnershipStateDeviceParameter)parameters[CompensatedDeviceParameterId.LocalOwnership];
            // ConfigureStatePropagationPolicy is applied to the whole list, which includes the
            // four parameters kept in fields.
            deviceParameters = parameters.Values.ToList();
            deviceParameters.ConfigureStatePropagationPolicy();
            // The enforcer gets an empty domain array and resolves parameters by id through the
            // captured dictionary. The base class exposes its OwnershipContext through IOwnable
            // and disposes it.
            localOwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<CompensatedDeviceParameterId>(
                localOwnershipStateParameter, new Domain[0], id => parameters[id]));

            // The base call runs after the fields are set, so it can already see the local
            // ownership parameter.
            base.BuildDeviceParameters();
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            // Base parameters are attached first. This loop needs BuildDeviceParameters to have
            // filled deviceParameters, and WhereNotNull skips any null entries.
            base.AttachDeviceParameters(netHost);
            foreach (DeviceParameter parameter in deviceParameters.WhereNotNull())
            {
                AttachParameter(parameter);
            }
        }

        protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter()
        {
            return localOwnershipStateParameter;
        }

        /// <summary>
        /// Every audio input must be a CompensatedInputChannelDriver; Cast throws
        /// InvalidCastException on any other type.
        /// </summary>
        public void UpdateInputChannels(DeviceIOCollection audioIO)
        {
            PriroraAssert.Assert(audioIO != null);
            foreach (var inputChannel in audioIO.Inputs.Cast<CompensatedInputChannelDriver>())
            {
                // Each input's gain range modifiers are tied to the OperatingLevel parameter.
                inputChannel.ConfigureGainRangeModifiers(inputIntParameter);
            }
        }

        private void RegisterInputSwitchParameters(DeviceIOCollection audioIO)
        {
            PriroraAssert.Assert(audioIO != null);
            // This collects one DisableParameter per input, so the 32 inputs give 32 switch
            // parameters for AnyAttentionEngaged.
            BoolDeviceParameter<bool>[] parameters = Enumerables.Flatten(new[]
                {
                    audioIO.Inputs
                        .Cast<CompensatedInputChannelDriver>()
                        .Select(c => c.DisableParameter)
                })
                .ToArray();
            inputSwitchLogicalOr.RegisterSwitchParameters(parameters);
        }

        public void RegisterInputSwitchesParameters(DeviceIOCollection audioIO)
        {
            PriroraAssert.Assert(audioIO != null);
            // SelectMany flattens all flag parameters of all inputs into one array for
            // AnySignalClipped.
            BoolDeviceParameter<bool>[] parameters = audioIO.Inputs
                .Cast<CompensatedInputChannelDriver>()
                .SelectMany(c => c.FlagParameters)
                .ToArray();
            inputSwitchesLogicalOr.RegisterSwitchParameters(parameters);
        }

        /// <summary>
        /// Creates B drivers for a host and index; the base factory reports the classification and
        /// the driver type.
        /// </summary>
        internal sealed class Factory : SB_32_24_DeviceDriverFactory<SB_32_24_B_DeviceDriver>
        {
            internal Factory(SB_32_24_B_DeviceClassification classification)
                : base(classification)
            {
            }

            #region Overrides of DeviceDriverFactory
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new SB_32_24_B_DeviceDriver(host, indexOnHost);
            }
            #endregion
        }
    }
}
