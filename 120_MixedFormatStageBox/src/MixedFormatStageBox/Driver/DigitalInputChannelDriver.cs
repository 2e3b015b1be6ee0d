/*
 * Drives one AES digital input channel. CreateForSlot builds the drivers a pair at a time, and
 * both channels of a pair share one domains provider. BuildParameters must run before the name,
 * label, ownership context, snapshot collection or ConMon builder are used, because until then
 * those fields are null. One parameter collection built there feeds the snapshot interface, the
 * ownership lookups and the ConMon builder, so all three see the same parameter objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using PRIRORA.DraneNo.IODevice.Ownership.Control;


namespace MixedFormatStageBox.Driver
{
    internal sealed class DigitalInputChannelDriver : AudioInputChannel,
                                                          ITransmittedChannel,
                                                          IOwnable,
                                                          ISnapshottable<DigitalInputParameterId>
    {
        #region Static Fields

        /// <summary>
        /// One trace source shared by every instance of this driver.
        /// </summary>
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("MixedFormatStageBox.Driver.DigitalInputChannelDriver");

        #endregion
        #region Instance Fields

        private IBuildsPriroraConMonDeviceParameters parametersBuilder;
        private LocalOwnershipEnforcer ownershipEnforcer;
        private EnumeratedParametersCollection<DigitalInputParameterId> snapshotParameters;
        /// <summary>
        /// Set once in the constructor and returned by Number, which the ConMon builder also
        /// receives.
        /// </summary>
        private readonly ushort channelNumber;
        private StringDeviceParameter nameParameter;
        private StringDeviceParameter labelParameter;

        #endregion

        #region Construction

        /// <summary>
        /// Private, so instances come only from CreateForSlot. The body runs after the base
        /// constructor and reads NetIO and NetComponents; NetComponents must hold at least one
        /// element, or First throws.
        /// </summary>
        private DigitalInputChannelDriver(IProvidesChannelDomains domains)
            : base(domains)
        {
            channelNumber
                = AesAudioHelpers.GetMonoChannelNumber(
                    NetIO.Index,
                    NetComponents.First().Index);
        }

        /// <summary>
        /// Creates <see cref="DigitalInputChannelDriver"/> objects for a specific slot.
        /// </summary>
        public static DigitalInputChannelDriver[] CreateForSlot(Slot slot, ushort firstPair, ushort channelCount)
        {
            PriroraAssert.Assert(slot != null);

            // channelCount/2 is integer division. For example, firstPair 1 and channelCount 8 give
            // pairs 1 to 4. SelectMany runs lazily until ToArray forces it.
            var result
                = Enumerable.Range(firstPair, channelCount/2)
                    .SelectMany(pair =>
                    {
                        // Each pair gets one provider, and each of its channels takes a
                        // sub-provider by its number within the pair.
                        var domainsProvider = new AesAudioChannelDomainsProvider(slot, (uint) pair, IoStyle.Input, 1u);
                        return AesAudioHelpers.NumbersInPair
                            .Select(number => new DigitalInputChannelDriver(domainsProvider.GetDomainsProvider(number)));
                    })
                    .ToArray();

            // This holds only when channelCount is even and NumbersInPair yields two numbers for
            // each pair.
            PriroraAssert.Assert(result.Length == channelCount, "result.Length == channelCount");

            return result;
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Builds the channel's parameters (<see cref="DigitalInputParameterId"/>) and its own ownership of those
        /// subject to it.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The local variable and snapshotParameters refer to the same collection, so snapshots
            // see exactly these parameter objects.
            var parameters = snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalInputParameterId>(this);
            nameParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[DigitalInputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[DigitalInputParameterId.SignalClipFlag];
            // The overload flag is linked to the meter slot assigned on the line above, so that
            // slot must be set first.
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            // Ownership is enforced through this channel's own LocalOwnership parameter, not the
            // localOwnershipParameter argument. Parameters are resolved on demand through the
            // shared collection.
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DigitalInputParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[DigitalInputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            // The builder is keyed by Number and by the fixed digital input channel domain.
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalInputParameterId>(parameters, Number, OwnershipDomainId);

            var attached = parameters.Values.ToList();
            // The state propagation policy is configured before the parameters are attached.
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // RefreshName runs only after nameParameter and labelParameter are assigned, and the
            // base call comes last.
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        #endregion

        #region AudioIO Members

        /// <summary>
        /// Gets the parameter name prefix for parameters created by this type.
        /// </summary>
        protected override string ParameterNamePrefix
        {
            get { return "MixedFormatStageBox.DigitalInput."; }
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

        #region ISnapshottable<DigitalInputParameterId> Members
        /// <summary>
        /// Gets the <see cref="EnumeratedParametersCollection{TParameterId}"/> of parameters.
        /// </summary>
        EnumeratedParametersCollection<DigitalInputParameterId>
            ISnapshottable<DigitalInputParameterId>.SnapshotParameters
        {
            get { return snapshotParameters; }
        }

        /// <summary>
        /// Takes a snapshot.
        /// </summary>
        /// <returns>A dictionary of parameters.</returns>
        Dictionary<object, object> ISnapshottable.TakeSnapshot()
        {
            // Reads this driver's SnapshotParameters, which stay null until BuildParameters has
            // run.
            return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot<DigitalInputParameterId>(this);
        }

        /// <summary>
        /// Applies the <paramref name="snapshot"/> to the device.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        /// <returns>True if the snapshot was applied.</returns>
        bool ISnapshottable.ApplySnapshot(Snapshot snapshot)
        {
            // Uses the same parameter collection as TakeSnapshot, so a snapshot taken from one
            // channel driver can be applied to another.
            return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot<DigitalInputParameterId>(this, snapshot);
        }

        #endregion

        #region IChannel

        /// <summary>
        /// Gets the one-based channel number of this channel.
        /// </summary>
        public override ushort Number
        {
            get { return channelNumber; }
        }

        #endregion

        #region IOwnable Members

        IOwnershipContext IOwnable.OwnershipContext
        {
            // Throws NullReferenceException if read before BuildParameters has created the
            // enforcer.
            get { return ownershipEnforcer.OwnershipContext; }
        }

        #endregion

        #region AudioInputChannel

        /// <summary>
        /// The owner-writable name.
        /// </summary>
        public override StringDeviceParameter NameParameter
        {
            get { return nameParameter; }
        }

        /// <summary>
        /// The read-only label.
        /// </summary>
        public override StringDeviceParameter LabelParameter
        {
            get { return labelParameter; }
        }

        /// <summary>
        /// The severity trace source.
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return trace; }
        }

        /// <summary>
        /// The ownership domain id.
        /// </summary>
        public override DomainId? OwnershipDomainId
        {
            // Ownership of these channels always falls in the digital input channel domain.
            get { return DomainId.DigitalInputChannel; }
        }
        #endregion
    }
}
