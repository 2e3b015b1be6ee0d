using System.Collections.Generic;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using System.Linq;
using PRIRORA.DraneNo.IODevice.Ownership.Control;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    /// <summary>
    /// Driver for one AES input pair as a single device IO, with its own ownership and snapshot
    /// parameters.
    /// </summary>
    public class DigitalInputPairDriver : DanteDeviceIO,
                                        ISnapshottable<DigitalInputPairParameterId>
    {
        #region Static Fields
        private static readonly SeverityTraceSource trace
            = new SeverityTraceSource("DigitalInputPairDriver");
        #endregion

        #region Instance Fields

        private LocalOwnershipEnforcer ownershipEnforcer;
        private IBuildsPriroraConMonDeviceParameters parametersBuilder;
        private EnumeratedParametersCollection<DigitalInputPairParameterId> snapshotParameters;

        #endregion

        #region Construction

        /// <summary>
        /// Creates a new instance of <see cref="DigitalInputPairDriver"/>.
        /// </summary>
        /// <param name="slot">The special Dante slot of the pair.</param>
        /// <param name="number">The one-based index of this pair.</param>
        public DigitalInputPairDriver(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(
                            slot,
                            number,
                            1,
                            IoStyle.Input,
                            Signals.Audio,
                            1u,
                            null,
                            null))
        {
        }
        #endregion

        #region AudioIO Members
        /// <summary>
        /// Gets the parameter name prefix for parameters created by this type.
        /// </summary>
        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.DigitalInputPair."; }
        }

        /// <summary>
        /// Gets a <see cref="IBuildsPriroraConMonDeviceParameters"/>.
        /// </summary>
        /// <returns>A <see cref="IBuildsPriroraConMonDeviceParameters"/>.</returns>
        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return parametersBuilder;
        }
        #endregion

        #region Parameters

        /// <summary>
        /// Builds the pair's parameters (<see cref="DigitalInputPairParameterId"/>). The pair has no ownership
        /// state of its own: its parameters subject to ownership follow the device's
        /// (<paramref name="localOwnershipParameter"/>).
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalInputPairParameterId>(this);
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DigitalInputPairParameterId>(
                localOwnershipParameter, NetDomains, id => parameters[id]));
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalInputPairParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }

        #endregion

        #region ISnapshottable<DigitalInputPairParameterId> Members
        /// <summary>
        /// Gets the <see cref="EnumeratedParametersCollection{TParameterId}"/> of parameters.
        /// </summary>
        EnumeratedParametersCollection<DigitalInputPairParameterId>
            ISnapshottable<DigitalInputPairParameterId>.SnapshotParameters
        {
            get { return snapshotParameters; }
        }

        Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<DigitalInputPairParameterId>(this);
        }

        bool ISnapshottable.ApplySnapshot(PRIRORA.IODevice.Snapshotting.Snapshot snapshot)
        {
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<DigitalInputPairParameterId>(this, snapshot);
        }
        #endregion

        #region IodMessageStringFormatProvider

        /// <summary>
        /// Gets the severity trace source for use when logging.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="DigitalInputPairDriver" />
        /// and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The finally block runs the base Dispose even if disposing the enforcer throws.
            try
            {
                if (disposing)
                {
                    // The enforcer is released only on explicit disposal, because it is a managed
                    // object.
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
