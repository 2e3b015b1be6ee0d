/*
 * Defines the 8-input, 8-output uncompensated stage box driver, whose wiring comes from
 * UncompensatedDeviceDriverBase. Its attributes set the channel and GPI counts, and its static
 * channel ranges are passed to the base constructor. A nested Exporter factory creates instances
 * through the private constructor.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace DanteStageBox.Driver
{
    using PRIRORA.DanteStageBox.Annotations;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Models;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.DraneNo;

    /// <summary>
    /// The GPI counts in the specification are the values GetGpiChannelsBuilder reads back.
    /// </summary>
    [DeviceClassification("8 I/O Dante Stage Box", false)]
    [StageBoxDeviceContracts]
    [StageBoxSpecification(audioInputCount: 8, audioOutputCount: 8, gpiInputCount: 4, gpiOutputCount: 4)]
    internal sealed class UncompensatedEightInOutDeviceDriver : UncompensatedDeviceDriverBase
    {
        public const ushort NumMics = 8;
        public const ushort NumLines = 8;

        /// <summary>
        /// Static fields are initialised before the constructor runs, so the ranges are ready when
        /// they are passed to base.
        /// </summary>
        private UncompensatedEightInOutDeviceDriver(DeviceDriverConstructionArgs constructionArgs)
            : base(constructionArgs, danteTransmitterInputChannels)
        {
            PriroraAssert.Assert(constructionArgs != null);
            // FinishInit runs last, after the base constructor and the argument check.
            this.FinishInit();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver");

        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Passed unchanged to the base constructor as this model's Dante channel ranges.
        /// </summary>
        private static readonly DanteChannelRanges danteTransmitterInputChannels = new DanteChannelRanges(new RangeSpecifier(8, 0), new RangeSpecifier(8, 0));

        public override SeverityTraceSource? Trace { get { return TraceSource; } }

        public override SeverityTraceSource? InfoTrace { get { return InfoTraceSource; } }

        internal sealed class Exporter : StageBoxDriverFactory<UncompensatedEightInOutDeviceDriver>
        {
            public Exporter(UncompensatedEightInOutClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Each call builds a new driver; the factory is the only outside route, because the
            /// constructor is private.
            /// </summary>
            protected override DeviceDriverBase ResolveTreeNode(DeviceDriverConstructionArgs constructionArgs)
            {
                return new UncompensatedEightInOutDeviceDriver(constructionArgs);
            }
        }
    }
}
