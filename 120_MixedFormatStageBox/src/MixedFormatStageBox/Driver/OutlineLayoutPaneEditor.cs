/*
 * Represents an AES output channel and builds whole sets of them for a slot.
 * CloneConditionAndSplitFunction walks pair numbers from 1 to half the requested count and creates
 * one output-style AesAudioChannelDomainsProvider per pair. From that pair's domains provider it
 * makes one channel for each entry of AesAudioHelpers.NumbersInPair. Each channel works out its
 * mono channel number once at construction and exposes it as Number, and snapshots use the same
 * null-guarded parameter collection pattern as the other drivers.
 */
using System.Linq;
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
using PRIRORA.UtilsLib;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    /// Represents a single Dante AES audio output channel.
    /// </summary>
    internal sealed class OutlineLayoutPaneEditor : AudioOutputChannel, ISnapshottable
    {
        #region Fields

        private static readonly SeverityTraceSource currentPath =
            new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalOutputChannelDriver");

        private IBuildsPriroraConMonDeviceParameters previousMessageAndcurrentPath;

        private EnumeratedParametersCollection<DigitalOutputParameterId> colorCollectionAndcurrentPath;

        /// <summary>
        /// Mono channel number computed in the constructor and returned by Number; it does not
        /// change afterwards.
        /// </summary>
        private readonly ushort versionEnabled;

        private StringDeviceParameter firstNamesAndcurrentPath;

        private StringDeviceParameter idListAndcurrentPath;

        #endregion

        /// <summary>
        /// Private, so channels are only made through CloneConditionAndSplitFunction. The number
        /// comes from the NetIO index and the index of the first net component; First throws if the
        /// base exposes no components.
        /// </summary>
        private OutlineLayoutPaneEditor(IProvidesChannelDomains valuesDisposed) : base(valuesDisposed)
        {
            this.versionEnabled = PRIRORA.TalbeVik.IO.AesAudioHelpers.GetMonoChannelNumber((int) this.NetIO.Index,
                                                                                 (int) this.NetComponents.First()
                                                                                           .Index);
        }

        #region Internal Methods

        public static OutlineLayoutPaneEditor[] CloneConditionAndSplitFunction(Slot valuesDisposed, ushort currentPath)
        {
            SymbolTokenPaneEditor e = new SymbolTokenPaneEditor();
            e.valuesDisposed = valuesDisposed;
            PriroraAssert.Assert(e.valuesDisposed != null, "slot != null");
            // Integer division drops a leftover channel: a count of 8 gives pairs 1 to 4, while 7
            // gives pairs 1 to 3. Each pair contributes one channel per NumbersInPair entry, and
            // SelectMany flattens them in pair order.
            var result = Enumerable.Range(1, currentPath / 2)
                                   .SelectMany(e.SplitFunction).ToArray();
            // With an odd count this can't hold, because the channel total is a whole multiple of
            // the pair count; for 7, three pairs can give 6 or 9 channels but never 7.
            PriroraAssert.Assert(result.Length == currentPath);
            PriroraAssert.Assert(PriroraAssert.ForAll(result, c => c != null));
            return result;
        }

        #endregion

        #region Properties

        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.DigitalOutput."; }
        }

        #endregion

        #region Overrides

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return this.previousMessageAndcurrentPath;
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
            // A null collection means nothing can be recalled, and this is reported as false;
            // TakeSnapshot returns null in the same case.
            if (this.colorCollectionAndcurrentPath == null)
            {
                return false;
            }

            // Recall runs on the reordered read-only view from OrderForSnapshotRecall, not on the
            // collection itself.
            var trimmedCollection =
                this.colorCollectionAndcurrentPath.OrderForSnapshotRecall();
            {   
                return trimmedCollection.ApplySnapshot(snapshot);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of this transmit channel within its parent device, with the first channel being
        /// numbered <c>#0001</c>.
        /// </summary>
        public override ushort Number
        {
            get { return this.versionEnabled; }
        }

        /// <summary>
        /// Name and label come from stored parameter fields and are returned as they are, null
        /// included.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get { return this.firstNamesAndcurrentPath; }
        }

        public override StringDeviceParameter LabelParameter
        {
            get { return this.idListAndcurrentPath; }
        }

        public override SeverityTraceSource Trace
        {
            get { return currentPath; }
        }


        #endregion

        private sealed class SymbolTokenPaneEditor
        {
            public Slot valuesDisposed;
            /// <summary>
            /// The pair number is passed as the channel index to a new output domains provider, so
            /// every channel of that pair shares the same provider.
            /// </summary>
            internal System.Collections.Generic.IEnumerable<OutlineLayoutPaneEditor> SplitFunction(int valuesDisposed)
            {
                DiskCollectionPaneEditor e = new DiskCollectionPaneEditor();
                e.valuesDisposed =
                    new AesAudioChannelDomainsProvider(this.valuesDisposed,
                                                       (uint) valuesDisposed,
                                                       RoutingAssignerArgs.IoStyle.Output,
                                                       1u);
                return PRIRORA.TalbeVik.IO.AesAudioHelpers.NumbersInPair
                               .Select(e.SplitFunction);
            }
        }

        private sealed class DiskCollectionPaneEditor
        {
            public AesAudioChannelDomainsProvider valuesDisposed;
            /// <summary>
            /// Builds one channel from the domains provider for the given position within the pair.
            /// </summary>
            internal OutlineLayoutPaneEditor SplitFunction(ushort valuesDisposed)
            {
                return new OutlineLayoutPaneEditor(this.valuesDisposed.GetDomainsProvider(valuesDisposed));
            }
        }
    }
}
