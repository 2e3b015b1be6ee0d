/*
 * Represents one GPIO-style output channel that can be owned. The base DanteDeviceIO is built from
 * output-style GPI channel domains for a slot and channel number. Ownership is exposed through a
 * LocalOwnershipEnforcer, and parameter state can be snapshotted and recalled through an
 * enumerated parameter collection. While either the enforcer or the collection is null, the class
 * returns a fallback instead of throwing: the ownership context reads as null, TakeSnapshot
 * returns null and ApplySnapshot returns false. PartitionTypePaneEditor creates instances when
 * outputs have ownership, and ServerListPaneEditor can gather their ownership contexts by matching
 * the domain they report.
 */
using PRIRORA.WelveZo.Ownership;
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
using PRIRORA.DraneNo.IODevice.Collections;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    internal sealed class BuilderEventArgsPaneEditor: DanteDeviceIO, IOwnable, ISnapshottable
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and returned from Trace.
        /// </summary>
        private static readonly SeverityTraceSource currentPath =
            new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputDriver");

        private IBuildsPriroraConMonDeviceParameters previousMessageAndcurrentPath;

        /// <summary>
        /// Holds the GPIO output parameters; both snapshot methods check it for null before use.
        /// </summary>
        private EnumeratedParametersCollection<GpioOutputParameterId> colorCollectionAndcurrentPath;

        /// <summary>
        /// Source of the ownership context, and the object released in Dispose.
        /// </summary>
        private LocalOwnershipEnforcer containerSetAndcurrentPath;
#pragma warning disable 618

        #endregion

        /// <summary>
        /// The int parameter named currentPath shadows the static trace source and is the channel
        /// number; PartitionTypePaneEditor passes numbers starting at 1.
        /// </summary>
        public BuilderEventArgsPaneEditor(Slot valuesDisposed, int currentPath)
            : base(new GpiChannelDomainsBuilder(valuesDisposed, currentPath, RoutingAssignerArgs.IoStyle.Output))
        {
        }

        #region Implementation of IOwnable

        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return this.containerSetAndcurrentPath?.OwnershipContext; }
        }

        #endregion

        #region Properties

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.GpioOutput."; }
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
            if (this.colorCollectionAndcurrentPath == null)
            {
                return false;
            }

            // Applying goes through the read-only collection returned by OrderForSnapshotRecall
            // rather than the live collection, so parameters are recalled in the order that method
            // sets.
            ReadOnlyEnumeratedParametersCollection<GpioOutputParameterId> trimmedCollection =
                this.colorCollectionAndcurrentPath.OrderForSnapshotRecall();
            {   
                return trimmedCollection.ApplySnapshot(snapshot);
            }
        }

        #endregion

        #region Overrides

        public override SeverityTraceSource Trace
        {
            get { return currentPath; }
        }

        /// <summary>
        /// ServerListPaneEditor.ListDomain compares this value with its domain argument, so this
        /// channel is collected only when MicGainAndPolarity is passed.
        /// </summary>
        public override DomainId? OwnershipDomainId
        {
            get { return DomainId.MicGainAndPolarity; }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The enforcer is released only on explicit disposal, and the finally block makes
                // sure base.Dispose runs even if that release throws.
                if (disposing)
                {
                    ((HardwareObject)this.containerSetAndcurrentPath)?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
#pragma warning restore 618
            }
        }

        #endregion
    }
}
