/*
 * Generic base that turns an IoFamilyProfile into a DeviceIO array. It switches on the profile's
 * IoStyle to call one of two abstract channel builders, which subclasses supply for the given
 * slot.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.Collections.Generic;
    using System.Linq;

    using PRIRORA.IODevice;

    using IONet;
    using IONet.Domains;

    using NetworkTypes.RoutingAssignerArgs;

    public abstract class AudioDeviceIOBuilder<TInputChannel, TOutputChannel> : AudioDeviceIOBuilder
        where TInputChannel : DanteDeviceIO where TOutputChannel : DanteDeviceIO
    {
        // Constructors
        protected AudioDeviceIOBuilder() { }

        // Methods
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // Only the profile's Slot reaches the subclass builders; each subclass decides how
            // many channels to build.
            Slot slot = ioFamilyProfile.Slot;
            switch (ioFamilyProfile.IoStyle)
            {
                // None is rejected with ArgumentException; any value outside the enum gets
                // ArgumentOutOfRangeException.
                case IoStyle.None:
                    throw new System.ArgumentException();
                case IoStyle.Output:
                    // ToArray runs the subclass sequence immediately, so any deferred enumeration
                    // inside it executes within this call.
                    return BuildInputChannels(slot).ToArray();
                case IoStyle.Input:
                    return BuildOutputChannels(slot).ToArray();
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        protected abstract IEnumerable<TInputChannel> BuildInputChannels(Slot slot);

        protected abstract IEnumerable<TOutputChannel> BuildOutputChannels(Slot slot);
    }
}
