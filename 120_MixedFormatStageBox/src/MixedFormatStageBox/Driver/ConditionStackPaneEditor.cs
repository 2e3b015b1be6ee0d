using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// A control-port output channel with no ownership enforcer, used when outputs are built
    /// without ownership.
    /// </summary>
    internal sealed class ConditionStackPaneEditor : DanteDeviceIO, ISnapshottable
    {
        #region Fields

        private static readonly SeverityTraceSource currentPath =
            new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputWithoutOwnershipDriver");

        private IBuildsPriroraConMonDeviceParameters previousMessageAndcurrentPath;

        private EnumeratedParametersCollection<GpioOutputWithoutOwnershipParameterId> colorCollectionAndcurrentPath;

        #endregion

        /// <summary>
        /// Uses the same domain construction as the owned variant, so both kinds of output are
        /// numbered in one way.
        /// </summary>
        public ConditionStackPaneEditor(Slot valuesDisposed, int currentPath)
            : base(new GpiChannelDomainsBuilder(valuesDisposed, currentPath, RoutingAssignerArgs.IoStyle.Output))
        {
        }

        #region Properties

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioOutputWithoutOwnership."; }
        }

        #endregion

        #region Overrides

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return previousMessageAndcurrentPath;
        }

        #endregion

        #region Implementation of ISnapshottable

        /// <summary>
        /// Produces an identifier value pair list that can be used to recall the current state of the object using <see
        /// cref="ISnapshottable.ApplySnapshot(PRIRORA.IODevice.Snapshotting.Snapshot)" />.
        /// </summary>
        /// <returns>
        /// A snapshot of the current state of the object, which may be applied to the same object instance at a
        /// later time.
        /// </returns>
        public System.Collections.Generic.Dictionary<object, object> TakeSnapshot()
        {
            // Returns null, not an empty dictionary, when there are no parameters to capture.
            if (this.colorCollectionAndcurrentPath == null)
            {
                return null;
            }

            return this.colorCollectionAndcurrentPath.TakeSnapshotOfParameterStates();
        }

        /// <summary>
        /// Recalls the state of the object saved previously using <see
        /// cref="ISnapshottable.TakeSnapshot" />.
        /// </summary>
        /// <param name="snapshot">
        /// The snapshot data to recall.
        /// </param>
        /// <returns>
        /// <c>true</c> if the snapshot was recalled; <c>false</c> otherwise.
        /// </returns>
        public bool ApplySnapshot(Snapshot snapshot)
        {
            // Fails recall, rather than throwing, when there is no parameter collection.
            if (this.colorCollectionAndcurrentPath == null)
            {
                return false;
            }

            // Recall order is applied before the values so that dependent parameters are set last.
            var trimmedCollection =
                this.colorCollectionAndcurrentPath.OrderForSnapshotRecall();
            {
                return trimmedCollection.
                       ApplySnapshot(snapshot);
            }   
        }

        #endregion

        #region Overrides

        public override SeverityTraceSource Trace
        {
            get { return currentPath; }
        }

        #endregion
    }
}
