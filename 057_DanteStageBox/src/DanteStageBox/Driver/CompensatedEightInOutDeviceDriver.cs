/*
 * Defines a sealed driver for an 8-channel compensated stage box that is created only through its
 * nested Factory. Its constructor has no access modifier, so it is private, and
 * Factory.ConnectDevice is the code here that calls it. The constructor passes the construction
 * args and a static channel-range table, shared by every instance, to the AspectTokenPaneEditor
 * base. It then checks the args and calls FinishInit. Both trace sources are per-class statics, so
 * every instance logs through the same two sources.
 */
namespace DanteStageBox.Driver
{
    using PRIRORA.DanteStageBox.Annotations;

    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Construction;
    using PRIRORA.DanteStageBox.Driver.Models;

    using PRIRORA.NetworkTypes.IODevice;

    using PRIRORA.Severity;

    using DanteFacade;

    using PRIRORA.IODevice;

    using System.Diagnostics;

    using PRIRORA.DraneNo;

    using PRIRORA.UtilsLib;

    [StageBoxDeviceContracts]
    [StageBoxSpecification(inputCount: 8, outputCount: 0, matrixAudioInputCount: 0, matrixAudioOutputCount: 0)]
    [DeviceClassification("8 I/O Dante Stage Box (Compensated)", false)]
    internal sealed class CompensatedEightInOutDeviceDriver : AspectTokenPaneEditor
    {
        public const ushort InputChannelCount = 8;

        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);
        /// <summary>
        /// Built once per class from two RangeSpecifier values, here (8, 8) and (0, 0), and passed
        /// unchanged to the base by every instance; as a static field it is initialized before any
        /// constructor can use it.
        /// </summary>
        static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(8, 8), new RangeSpecifier(0, 0));

        CompensatedEightInOutDeviceDriver(DeviceDriverConstructionArgs args) 
            : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            // Runs last, after the base constructor has already received the args and the channel
            // ranges.
            FinishInit();
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }

        internal sealed class Factory : NetworkTreePaneEditor<CompensatedEightInOutDeviceDriver>
        {
            internal Factory(CompensatedEightInOutClassification classification)
                : base(classification) { }

            protected override DeviceDriverBase ConnectDevice(DeviceDriverConstructionArgs args) => new CompensatedEightInOutDeviceDriver(args);

            /// <summary>
            /// Hands the Dante id unchanged to SplitSolutionAndSplitFunction; the uncompensated
            /// factories in this document do not override this method.
            /// </summary>
            public override string ConvertDanteDeviceIdToDriverDeviceId(DeviceId danteDeviceId) => SplitSolutionAndSplitFunction(danteDeviceId);
        }
    }
}
