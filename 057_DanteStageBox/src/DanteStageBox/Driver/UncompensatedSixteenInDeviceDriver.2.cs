/*
 * Declares the uncompensated 16-input stage-box driver, which gets all of its I/O registration,
 * snapshot and attachment behaviour from UncompensatedDeviceDriverBase. This class adds only the
 * per-class trace sources, the channel ranges passed to the base, and the specification
 * attributes. The private constructor is reached only through the nested Factory, and it calls
 * FinishInit once the base constructor has run.
 */
namespace DanteStageBox.Driver
{
    using PRIRORA.DanteStageBox.Annotations;

    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Construction;
    using PRIRORA.DanteStageBox.Driver.Models;

    using PRIRORA.NetworkTypes.IODevice;

    using PRIRORA.Severity;

    using System.Diagnostics;

    using PRIRORA.DraneNo;

    using PRIRORA.IODevice;

    using PRIRORA.UtilsLib;

    [DeviceClassification("16 In Dante Stage Box", false)]
    [StageBoxDeviceContracts]
    [StageBoxSpecification(inputCount: 16, outputCount: 0, matrixAudioInputCount: 4, matrixAudioOutputCount: 4)]
    internal sealed class UncompensatedSixteenInDeviceDriver : UncompensatedDeviceDriverBase
    {
        public const ushort InputChannelCount = 16;

        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// The input range is RangeSpecifier(16, 0) and the output range is (0, 0).
        /// </summary>
        static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(16, 0), new RangeSpecifier(0, 0));

        UncompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs args) 
            : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            FinishInit();
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        internal sealed class Factory : NetworkTreePaneEditor<UncompensatedSixteenInDeviceDriver>
        {
            internal Factory(UncompensatedSixteenInClassification classification)
                : base(classification) { }

            /// <summary>
            /// The only call to the private constructor; this factory does not override the
            /// device-id conversion.
            /// </summary>
            protected override DeviceDriverBase ConnectDevice(DeviceDriverConstructionArgs args) => new UncompensatedSixteenInDeviceDriver(args);
        }
    }
}
