/*
 * Defines the compensated 16-input stage box model: a classification that supplies its display and
 * default names, and a driver built on AudioInputDriver. The driver's specification declares 16
 * audio inputs with no outputs or GPIs, and static channel ranges are passed to the base
 * constructor. A nested factory creates instances through the private constructor and converts
 * Dante device IDs with the compensated ID builder.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;
using System.Diagnostics;
#pragma warning disable CS1591

namespace PRIRORA.DanteStageBox.Driver.Models
{
    /// <summary>
    /// Passes its display name to SixteenInClassification and overrides the default device name.
    /// </summary>
    public sealed class CompensatedSixteenInClassification : SixteenInClassification
    {
        public CompensatedSixteenInClassification() : base("16 In Dante Stage Box (Compensated)")
        {
        }

        public override string DefaultName => "PRIRORA-NetIO-SBi16-Comp";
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
    /// The attribute name and the classification constructor use the same string.
    /// </summary>
    [DeviceClassification("16 In Dante Stage Box (Compensated)", false)]
    [StageBoxDeviceContracts]
    [StageBoxSpecification(audioInputCount: 16, audioOutputCount: 0, gpiInputCount: 0, gpiOutputCount: 0)]
    internal sealed class CompensatedSixteenInDeviceDriver : AudioInputDriver
    {
        public const ushort NumMic = 16;
        
        /// <summary>
        /// Only Exporter can call this private constructor.
        /// </summary>
        private CompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs constructionArgs)
            : base(constructionArgs, danteTransmitterInputChannels)
        {
            PriroraAssert.Assert(constructionArgs != null);
            

            // FinishInit runs after the assert, once base construction with the channel ranges is
            // done.
            this.FinishInit();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver");

        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("DanteStageBox.Driver.Models.CompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Static, so it is initialised before the constructor passes it to base.
        /// </summary>
        private static readonly DanteChannelRanges danteTransmitterInputChannels = new DanteChannelRanges(new RangeSpecifier(16, 16), new RangeSpecifier(0, 0));

        public override SeverityTraceSource? Trace { get { return TraceSource; } }

        public override SeverityTraceSource? InfoTrace { get { return InfoTraceSource; } }

        internal sealed class Exporter : StageBoxDriverFactory<CompensatedSixteenInDeviceDriver>
        {
            internal Exporter(CompensatedSixteenInClassification classification)
                : base(classification)
            {
            }

            /// <summary>
            /// Builds a new driver from the given construction arguments on each call.
            /// </summary>
            protected override DeviceDriverBase ResolveTreeNode(DeviceDriverConstructionArgs constructionArgs)
            {
                return new CompensatedSixteenInDeviceDriver(constructionArgs);
            }
            
            /// <summary>
            /// Device IDs go through BuildCompensatedDeviceId, the same conversion the compensated
            /// 8 I/O factory uses.
            /// </summary>
            public override string? ConvertDanteDeviceIdToDriverDeviceId(DanteFacade.DeviceId danteDeviceId) 
                => BuildCompensatedDeviceId(danteDeviceId);
        }
    }
}
