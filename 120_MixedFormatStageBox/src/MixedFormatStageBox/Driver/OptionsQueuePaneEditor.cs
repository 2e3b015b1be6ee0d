/*
 * A GPIO-style input channel with no ownership or snapshot support. The base DanteDeviceIO is
 * built from input-style GPI channel domains, and the class only supplies its parameter name
 * prefix, its trace source and its stored parameters builder.
 */
using PRIRORA.IODevice;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    internal sealed class OptionsQueuePaneEditor : DanteDeviceIO
    {
        #region Fields

        private static readonly SeverityTraceSource currentPath =
            new SeverityTraceSource("MixedFormatStageBox.Driver.GpioInputDriver");

        private IBuildsPriroraConMonDeviceParameters previousMessageAndcurrentPath;

        #endregion

        /// <summary>
        /// PartitionTypePaneEditor passes 1-based channel numbers here; the int parameter shadows
        /// the static trace source.
        /// </summary>
        public OptionsQueuePaneEditor(Slot valuesDisposed, int currentPath)
            : base(new GpiChannelDomainsBuilder(valuesDisposed, currentPath, RoutingAssignerArgs.IoStyle.Input))
        {
            // The slot check runs after the base constructor has already received the slot through
            // the domains builder.
            PriroraAssert.Assert(valuesDisposed != null);
        }

        #region Properties

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioInput."; }
        }

        #endregion

        #region Overrides

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return this.previousMessageAndcurrentPath;
        }

        public override SeverityTraceSource Trace
        {
            get { return currentPath; }
        }

        #endregion
    }
}
