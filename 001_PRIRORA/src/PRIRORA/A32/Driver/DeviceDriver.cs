/*
 * Defines the A32 stage box driver as a thin specialisation of the mixed-format stage box driver.
 * Its input and output layout is declared through attributes, and the class itself only supplies
 * trace sources and turns off overheating announcements. Instances are built by the nested
 * Factory, which DriverComposer registers together with a new DeviceClassification. The factory's
 * CreateDevice gives each driver its host and its index on that host.
 */
#pragma warning disable 1591       // Disable missing XML comment warnings

using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox.Annotations;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using DeviceDriverFactory = PRIRORA.MixedFormatStageBox.Driver.Construction.DriverFactory<PRIRORA.A32.Driver.DeviceDriver>;
using System.Diagnostics;

namespace PRIRORA.A32.Driver
{
    /// <summary>
    /// The specification declares 32 microphone and 32 line inputs and a phones output, with no
    /// analog, microphone, line or Dante outputs.
    /// </summary>
    [DeviceClassification("A32", false)]
    [DeviceSpecification(
        MicrophoneInputs:          32             ,
        LineInputs:                32             ,
        DanteInputs:               new ushort[] { },
        HasAnalogOutputs:          false         ,
        MicrophoneOutputs:         0             ,
        LineOutputs:               0             ,
        HasPhonesOutput:           true         ,
        DanteOutputs:              0             ,
        ScenesCount:               0             ,
        BoardDescriptionStringSize:1             ,
        FwVersionStringSize:       2             ,
        StatusElements:            0             ,
        ImplementsPriroraConMonProtocol = true       )]
    [DeviceContracts]
    public sealed class DeviceDriver : MixedFormatStageBox.Driver.DeviceDriver
    {
        public DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        // Both sources are static, so every A32 driver instance shares them; infoTrace is opened
        // at SourceLevels.Information, while trace is given no explicit level.
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("A32.Driver.DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("A32.Driver.DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace
        {
            get
            {
                return trace;
            }
        }

        public override SeverityTraceSource InfoTrace
        {
            get
            {
                return infoTrace;
            }
        }

        // This override reports false for every A32 instance.
        public override bool ShouldAnnounceOverheating
        {
            get
            {
                return false;
            }
        }

        internal sealed class Factory : DeviceDriverFactory
        {
            internal Factory(DeviceClassification classification) : base(classification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new DeviceDriver(host, indexOnHost);
            }
        }
    }
}
