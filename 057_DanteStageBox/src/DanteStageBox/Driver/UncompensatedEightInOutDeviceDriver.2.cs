/*
 * Declares the uncompensated 8-in/8-out stage-box driver on top of UncompensatedDeviceDriverBase,
 * which does the I/O wiring. This class supplies only its static channel ranges, its two trace
 * sources and its specification attributes. The constructor is private, so instances come only
 * from the nested Factory's ConnectDevice, and each instance calls FinishInit after the base
 * constructor returns.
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

    [DeviceClassification("8 I/O Dante Stage Box", false)]
    [StageBoxDeviceContracts]
    [StageBoxSpecification(inputCount: 8, outputCount: 8, matrixAudioInputCount: 4, matrixAudioOutputCount: 4)]
    internal sealed class UncompensatedEightInOutDeviceDriver : UncompensatedDeviceDriverBase
    {
        public const ushort InputChannelCount = 8;
        public const ushort OutputChannelCount = 8;

        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// Both ranges are RangeSpecifier(8, 0), whereas the compensated 8 I/O driver uses (8, 8)
        /// and (0, 0).
        /// </summary>
        static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(8, 0), new RangeSpecifier(8, 0));

        UncompensatedEightInOutDeviceDriver(DeviceDriverConstructionArgs args) 
            : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            FinishInit();
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        /// <summary>
        /// Overrides only ConnectDevice and leaves device-id conversion to NetworkTreePaneEditor;
        /// unlike the other factories in this document, its constructor is public.
        /// </summary>
        internal sealed class Factory : NetworkTreePaneEditor<UncompensatedEightInOutDeviceDriver>
        {
            public Factory(UncompensatedEightInOutClassification classification)
                : base(classification) { }

            protected override DeviceDriverBase ConnectDevice(DeviceDriverConstructionArgs args) => new UncompensatedEightInOutDeviceDriver(args);
        }
    }
}
