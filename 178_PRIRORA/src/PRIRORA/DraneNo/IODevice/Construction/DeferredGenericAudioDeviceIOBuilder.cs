/*
 * Audio IO builder that takes its channels from a DanteDotNet routing device at build time, not
 * from InputCount and OutputCount.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Collections.Generic;

    using IONet.Domains;

    using UtilsLib;

    public sealed class DeferredGenericAudioDeviceIOBuilder : AudioDeviceIOBuilder<GenericDanteDeviceAudioInputChannel,
        GenericDanteDeviceAudioOutputChannel>
    {
        // Fields
        private readonly DanteDotNet.Routing.RoutingDevice routingDevice;

        // Constructors
        public DeferredGenericAudioDeviceIOBuilder(DanteDotNet.Routing.RoutingDevice routingDevice)
        {
            // The routing device is asserted non-null because both channel builders read its
            // channel lists.
            PriroraAssert.Assert(routingDevice != null);

            this.routingDevice = routingDevice;
        }

        // Methods
        protected override IEnumerable<GenericDanteDeviceAudioInputChannel> BuildInputChannels(Slot slot)
        {
            // Input channels are built from the routing device's transmit list, and output
            // channels from its receive list.
            return GenericDanteDeviceAudioInputChannel.BuildRange(slot, routingDevice.DeviceTxChannels);
        }

        protected override IEnumerable<GenericDanteDeviceAudioOutputChannel> BuildOutputChannels(Slot slot)
        {
            return GenericDanteDeviceAudioOutputChannel.BuildRange(slot, routingDevice.DeviceRxChannels);
        }
    }
}
