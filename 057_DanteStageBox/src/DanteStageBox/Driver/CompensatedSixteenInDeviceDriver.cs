/*
 * Defines a sealed driver for a 16-input compensated stage box, built in the same way as the
 * 8-channel compensated driver. The nested Factory's ConnectDevice is the only caller of the
 * private constructor. The constructor gives the args and a static, per-class channel-range table
 * to the AspectTokenPaneEditor base, then asserts the args and calls FinishInit. Trace and
 * InfoTrace return class-wide static sources, and the info source is created at
 * SourceLevels.Information.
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

    using DanteFacade;

    using PRIRORA.IODevice;

    using PRIRORA.UtilsLib;

    [StageBoxDeviceContracts]
    [StageBoxSpecification(inputCount: 16, outputCount: 0, matrixAudioInputCount: 0, matrixAudioOutputCount: 0)]
    [DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
    internal sealed class CompensatedSixteenInDeviceDriver : AspectTokenPaneEditor
    {
        public const ushort InputChannelCount = 16;

        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// Uses RangeSpecifier(16, 16) for the first range and (0, 0) for the second, mirroring the
        /// 8-channel compensated driver's pattern with sixteen in place of eight.
        /// </summary>
        static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(16, 16), new RangeSpecifier(0, 0));

        private CompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs args)
            : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            // Called only after the base constructor has run with the shared channel ranges.
            FinishInit();
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        internal sealed class Factory : NetworkTreePaneEditor<CompensatedSixteenInDeviceDriver>
        {
            internal Factory(CompensatedSixteenInClassification classification)
                : base(classification) { }

            protected override DeviceDriverBase ConnectDevice(DeviceDriverConstructionArgs args) => new CompensatedSixteenInDeviceDriver(args);

            /// <summary>
            /// Id mapping is delegated unchanged to SplitSolutionAndSplitFunction, exactly as in
            /// the 8-channel compensated factory.
            /// </summary>
            public override string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId) => SplitSolutionAndSplitFunction(danteDeviceId);
        }
    }
}
