/*
 * Pairs a classification giving the compensated 8-channel model's display name and default device
 * name with its driver. The driver derives from AudioInputDriver and its specification declares 8
 * audio inputs and no outputs or GPIs. A nested factory builds driver instances and maps Dante
 * device IDs through the compensated ID builder.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;
using System.Diagnostics;

namespace PRIRORA.DanteStageBox.Driver.Models
{
    public sealed class CompensatedEightInOutClassification : EightInOutClassification
    {
        public CompensatedEightInOutClassification()
            : base("8 I/O Dante Stage Box (Compensated)")
        {
        }
        
        /// <summary>
        /// Default device name returned for this classification.
        /// </summary>
        public override string DefaultName => "PRIRORA-NetIO-SBi8o8-Comp";
    }
}

namespace DanteStageBox.Driver
{
    using PRIRORA.DanteStageBox.Annotations;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Models;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.DraneNo;
    using PRIRORA.DraneNo.IODevice.Construction;

    /// <summary>
    /// The classification string matches the one passed to the base in
    /// CompensatedEightInOutClassification.
    /// </summary>
    [DeviceClassification("8 I/O Dante Stage Box (Compensated)", false)]
    [StageBoxDeviceContracts]
    [StageBoxSpecification(audioInputCount: 8, audioOutputCount: 0, gpiInputCount: 0, gpiOutputCount: 0)]
    internal sealed class CompensatedEightInOutDeviceDriver : AudioInputDriver
    {
        public const ushort NumLines = 8;

        /// <summary>
        /// Private constructor, so instances come only through Exporter.ResolveTreeNode.
        /// </summary>
        private CompensatedEightInOutDeviceDriver(DeviceDriverConstructionArgs constructionArgs)
            : base(constructionArgs, danteTransmitterInputChannels)
        {
            PriroraAssert.Assert(constructionArgs != null);
            // Called after the base constructor has received the static channel ranges.
            FinishInit();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver");

        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedEightInOutDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Differs from the uncompensated model's ranges; passed unchanged to the base constructor.
        /// </summary>
        private static readonly DanteChannelRanges danteTransmitterInputChannels = new DanteChannelRanges(new RangeSpecifier(8, 8), new RangeSpecifier(0, 0));

        public override SeverityTraceSource? Trace { get { return TraceSource; } }

        public override SeverityTraceSource? InfoTrace { get { return InfoTraceSource; } }

        internal sealed class Exporter : StageBoxDriverFactory<CompensatedEightInOutDeviceDriver>
        {
            internal Exporter(CompensatedEightInOutClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Returns a new driver for each set of construction arguments.
            /// </summary>
            protected override DeviceDriverBase ResolveTreeNode(DeviceDriverConstructionArgs constructionArgs)
            {
                return new CompensatedEightInOutDeviceDriver(constructionArgs);
            }
            
            /// <summary>
            /// Maps each Dante device ID through BuildCompensatedDeviceId.
            /// </summary>
            public override string? ConvertDanteDeviceIdToDriverDeviceId(DanteFacade.DeviceId danteDeviceId) 
                => BuildCompensatedDeviceId(danteDeviceId);
        }
    }
}
