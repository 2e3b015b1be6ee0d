/*
 * Audio IO builder with fixed channel counts taken from InputCount and OutputCount.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Collections.Generic;

    using IONet;
    using IONet.Domains;

    public sealed class GenericAudioDeviceIOBuilder : AudioDeviceIOBuilder<GenericDanteDeviceAudioInputChannel,
        GenericDanteDeviceAudioOutputChannel>
    {
        // Constructors
        public GenericAudioDeviceIOBuilder() { }

        // Methods
        protected override IEnumerable<GenericDanteDeviceAudioInputChannel> BuildInputChannels(Slot slot)
        {
            // Passes 1 and then the count after the slot. With InputCount 8 the call is
            // BuildRange(slot, 1, 8), and a count of 0 gives BuildRange(slot, 1, 0).
            return GenericDanteDeviceAudioInputChannel.BuildRange(slot, 1, InputCount);
        }

        protected override IEnumerable<GenericDanteDeviceAudioOutputChannel> BuildOutputChannels(Slot slot)
        {
            return GenericDanteDeviceAudioOutputChannel.BuildRange(slot, 1, OutputCount);
        }
    }
}
