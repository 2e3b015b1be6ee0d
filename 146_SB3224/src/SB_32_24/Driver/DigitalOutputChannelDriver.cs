/*
 * Drives one mono digital output channel of a device slot. It is built like the input driver, but
 * uses the Output IO style and has no ownership enforcer or IOwnable support. CreateInstances
 * makes the channels in pairs per index value, and the constructor fixes Number. BuildParameters
 * creates the parameters, keeps them for snapshots, links the clip flag to the level meter and
 * makes the ConMon builder; until it runs, the builder and the snapshot collection are null.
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
using PRIRORA.DraneNo.IODevice.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using System.Collections.Generic;
using System.Linq;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace SB_32_24.Driver
{
    /// <summary>Driver support for a single digital output channel.</summary>
    internal sealed class DigitalOutputChannelDriver : AudioOutputChannel, ISnapshottable<DigitalOutputParameterId>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(typeof(DigitalOutputChannelDriver).FullName);

        IBuildsPriroraConMonDeviceParameters parametersBuilder;
        EnumeratedParametersCollection<DigitalOutputParameterId> snapshotParameters;
        /// <summary>
        /// Set once in the constructor and returned by the Number override, so it cannot change
        /// after the channel is created.
        /// </summary>
        readonly ushort number;
        StringDeviceParameter nameParameter;
        StringDeviceParameter labelParameter;

        DigitalOutputChannelDriver(IProvidesChannelDomains domains)
            : base(domains)
        {
            // Computed from the network IO index and the first network component's index. First
            // throws InvalidOperationException if there are no components.
            number = (ushort)AesAudioHelpers.GetMonoChannelNumber(NetIO.Index, NetComponents.First().Index);
        }

        #region PLUGIN SUPPORT

        /// <summary>Returns an array of new instances of this type.</summary>
        public static DigitalOutputChannelDriver[] CreateInstances(Slot slot, ushort index, ushort count)
        {
            PriroraAssert.Assert(slot != null, "slot != null");

            // This follows the same pairing as the inputs: an odd count drops its last channel and
            // fails the length assertion. Outputs use the Output IO style.
            DigitalOutputChannelDriver[] result
                = Enumerable.Range(index, count / 2) // counting from `index`
                .SelectMany((number) => AesAudioHelpers.NumbersInPair // yielding 2 channel instances per incremented index value
                    .Select((number1_2) => new
                        DigitalOutputChannelDriver(new AesAudioChannelDomainsProvider(slot, (uint)number, IoStyle.Output, 1u).GetDomainsProvider(number1_2)))
                    )
                .ToArray();
            // For example, index 3 and count 4 give index values 3 and 4, each expanded over
            // NumbersInPair. These checks confirm that exactly four non-null drivers came out.
            PriroraAssert.Assert(result.Length == count, "returnValue.Length == count");
            PriroraAssert.Assert(result.All(_ => _ != null), "returnValue.All(!null)");

            return result;
        }

        #endregion PLUGIN SUPPORT

        #region Audio-specific stuffs

        #region CONTROLS (parameters)

        protected override string ParameterNamePrefix { get { return "SB_32_24.DigitalOutput."; } }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return parametersBuilder; }
        /// <summary>
        /// Null until BuildParameters assigns it. The explicit TakeSnapshot and ApplySnapshot
        /// members pass this driver to the shared snapshotting extensions.
        /// </summary>
        EnumeratedParametersCollection<DigitalOutputParameterId> ISnapshottable<DigitalOutputParameterId>.SnapshotParameters { get { return snapshotParameters; } }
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

        /// <summary>Builds the channel's parameters (<see cref="DigitalOutputParameterId"/>).</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // The same collection is kept for snapshots and used to pick out each typed parameter
            // by id. Each cast throws InvalidCastException if an id maps to a parameter of another
            // type.
            var parameters = snapshotParameters = ParameterRangeBuilder.Instance.BuildParameters<DigitalOutputParameterId>(this);
            nameParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Name];
            labelParameter = (StringDeviceParameter)parameters[DigitalOutputParameterId.Label];
            MeterSlotParameter = (MeterSlotDeviceParameter)parameters[DigitalOutputParameterId.Level];
            SignalOverloadFlagParameter = (SignalOverloadFlagDeviceParameter)parameters[DigitalOutputParameterId.SignalClipFlag];
            // Must follow the meter slot assignment above, since the clip flag is linked to that
            // meter slot.
            SignalOverloadFlagParameter.MeterSlotParameter = MeterSlotParameter;
            // No ownership domain is passed here, unlike the input driver.
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DigitalOutputParameterId>(parameters, Number);

            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            AttachParameters(attached.ToArray());
            // The name is refreshed once the name and label parameters exist, and the base build
            // runs last.
            RefreshName();
            base.BuildParameters(localOwnershipParameter);
        }

        public override SeverityTraceSource Trace { get { return trace; } }
    }
}
