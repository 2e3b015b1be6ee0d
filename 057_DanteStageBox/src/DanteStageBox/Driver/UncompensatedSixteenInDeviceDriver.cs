/*
 * Defines the driver for the 16-input Stagebox model. A nested factory creates it for the matching
 * classification, and the constructor passes fixed channel ranges to UncompensatedDeviceDriverBase
 * before finishing initialisation. Trace output goes to two per-class sources, and the second one
 * is set to Information level.
 */
using System.Diagnostics;
using PRIRORA.WelveZo;
using PRIRORA.DanteStageBox.Annotations;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.DanteStageBox.Driver.Models;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.DraneNo;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
    [StageBoxDeviceContracts]
    [DeviceClassification("16 In Dante Stage Box", false)]
    [StageBoxSpecification(ModelNumber, 0, 4, 4)]
    sealed class UncompensatedSixteenInDeviceDriver : UncompensatedDeviceDriverBase
    {
        public const ushort ModelNumber = 16;

        static readonly SeverityTraceSource trace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver");
        static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("DanteStageBox.Driver.Models.UncompensatedSixteenInDeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Built once and shared by every instance; the first specifier uses ModelNumber and the
        /// second is all zeros.
        /// </summary>
        static readonly DanteChannelRanges channelRanges = new DanteChannelRanges(new RangeSpecifier(ModelNumber, 0), new RangeSpecifier(0, 0));

        internal sealed class Factory : StageBoxDriverFactory<UncompensatedSixteenInDeviceDriver>
        {
            internal Factory(UncompensatedSixteenInClassification classification) : base(classification) {}
            /// <summary>
            /// The constructor is private, so outside the class this factory is the only way to
            /// create the driver.
            /// </summary>
            protected override DeviceDriverBase ResolveTreeNode(DeviceDriverConstructionArgs args)
            {
                return new UncompensatedSixteenInDeviceDriver(args);
            }
        }

        UncompensatedSixteenInDeviceDriver(DeviceDriverConstructionArgs args) : base(args, channelRanges)
        {
            PriroraAssert.Assert(args != null);
            // Runs last, after the base constructor has taken the channel ranges.
            FinishInit();
        }
        
        public override SeverityTraceSource Trace { get { return trace; } }
        public override SeverityTraceSource InfoTrace { get { return infoTrace; } }
    }
}
