/*
 * Drives one mono digital input channel of a device slot. CreateInstances builds the channels in
 * pairs, one pair per index value, with each member taking its own domains from an
 * AesAudioChannelDomainsProvider. Each channel fixes its Number in the constructor.
 * BuildParameters creates the parameters, the ownership enforcer and the ConMon builder; until it
 * runs, those members and the snapshot collection are null. Snapshots and ownership are reached
 * through explicit interface members that delegate to the snapshotting extensions and the
 * enforcer.
 */
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using static PRIRORA.IONet.Signals;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Collections.Generic;
using System.Linq;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SB_32_24.Driver
{
    /// <summary>Driver support for a single digital input channel.</summary>
    internal sealed class DigitalInputChannelDriver : AudioInputChannel, ITransmittedChannel, IOwnable, ISnapshottable<DigitalInputParameterId>
    {
        static readonly SeverityTraceSource trace = new SeverityTraceSource(typeof(DigitalInputChannelDriver).FullName);

        IBuildsPriroraConMonDeviceParameters parametersBuilder;
        LocalOwnershipEnforcer ownershipEnforcer;
        EnumeratedParametersCollection<DigitalInputParameterId> snapshotParameters;
        /// <summary>
        /// Set once in the constructor and returned by the Number override.
        /// </summary>
        readonly ushort number;
        StringDeviceParameter nameParameter;
        StringDeviceParameter labelParameter;

        DigitalInputChannelDriver(IProvidesChannelDomains domains)
            : base(domains)
        {
            // Derived from the network IO index and the first network component's index. First
            // throws InvalidOperationException if NetComponents is empty.
            number = (ushort)AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }

        #region PLUGIN SUPPORT

        /// <summary>Returns an array of new instances of this type.</summary>
        public static DigitalInputChannelDriver[] CreateInstances(Slot slot, ushort index, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // For example, index 1 and count 8 give Range(1, 4), so index values 1 to 4, each
            // combined with every entry of NumbersInPair. With two entries per pair, the length
            // assertion below holds only for an even count.
            DigitalInputChannelDriver[] result = Enumerable.Range(index, count / 2) // counting from `index`
                .SelectMany((number) => AesAudioHelpers.NumbersInPair // yielding 2 channel instances per incremented index value
                    .Select((number1_2) => new DigitalInputChannelDriver(new AesAudioChannelDomainsProvider(slot, (uint)number, IoStyle.Input, 1u).GetDomainsProvider(number1_2)))
                    )
                .ToArray();
            PriroraAssert.Assert(result.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(result.All(_ => _ != null), "returnValue.All(!null)");

            return result;
        }

        #endregion PLUGIN SUPPORT

        /// <summary>
        /// Null until BuildParameters has created the enforcer, so there is no ownership context
        /// before the parameters are built.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext { get { return ownershipEnforcer == null ? null : ownershipEnforcer.OwnershipContext; } }

        #region Audio-specific stuffs

        #region CONTROLS (parameters)

        protected override string ParameterNamePrefix { get { return "SB_32_24.DigitalInput."; } }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return parametersBuilder; }
        /// <summary>
        /// Null until BuildParameters assigns it. TakeSnapshot and ApplySnapshot pass this driver
        /// to the shared snapshotting extensions.
        /// </summary>
        EnumeratedParametersCollection<DigitalInputParameterId> ISnapshottable<DigitalInputParameterId>.SnapshotParameters { get { return snapshotParameters; } }
        Dictionary<object, object> ISnapshottable.TakeSnapshot() { return DraneNoIoDeviceSnapshottingExtensions.TakeSnapshot(this); }
        bool ISnapshottable.ApplySnapshot(Snapshot snapshot) { return DraneNoIoDeviceSnapshottingExtensions.ApplySnapshot(this, snapshot); }

        #endregion CONTROLS (parameters)

        #region PROPERTIES

        /// <summary>Gets the channel number (from a 1-based count) of this channel.</summary>
        public override ushort Number { get { return number; } }

        /// <summary>Gets the channel name as reported by the device instance.</summary>
        public override StringDeviceParameter NameParameter { get { return nameParameter; } }
        public override StringDeviceParameter LabelParameter { get { return labelParameter; } }

        #endregion PROPERTIES

        #endregion Audio-specific stuffs

        /// <summary>Builds the channel's parameters (<see cref="DigitalInputParameterId"/>) and its ownership of those subject to it.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The same collection is kept for snapshots, so snapshots, ownership lookups and the
            // ConMon builder all see the same parameter objects.
            var parameters = snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalInputParameterId>(this);
            nameParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[DigitalInputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[DigitalInputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[DigitalInputParameterId.SignalClipFlag];
            // Must follow the meter slot assignment just above, because the clip flag is linked to
            // that meter slot.
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            // The ownership context takes the LocalOwnership parameter built here, not the one
            // passed in. It resolves other parameters by id through the lambda over this
            // collection.
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DigitalInputParameterId>(
                (LocalOwnershipStateDeviceParameter)parameters[DigitalInputParameterId.LocalOwnership], NetDomains, id => parameters[id]));
            // Passes OwnershipDomainId, DigitalInputChannel, which ties the builder to the
            // input-channel ownership domain; the output driver passes none.
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalInputParameterId>(parameters, Number, OwnershipDomainId);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // Runs only after nameParameter and labelParameter are set, so the NameParameter and
            // LabelParameter overrides no longer return null. The base build comes last.
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        #region OWNERSHIP

        public override DomainId? OwnershipDomainId { get { return DomainId.DigitalInputChannel; } }

        #endregion OWNERSHIP
    }
}
