/*
 * Non-generic audio base for DeviceIOBuilder that carries settable input and output counts for
 * subclasses to use when building channels.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using PRIRORA.IODevice;

    using IONet;

    using NetworkTypes.RoutingAssignerArgs;

    public abstract class AudioDeviceIOBuilder : DeviceIOBuilder
    {
        // Constructors
        protected AudioDeviceIOBuilder() { }

        // Properties
        public ushort InputCount { get; set; }

        public ushort OutputCount { get; set; }
    }
}
